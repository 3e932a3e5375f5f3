/*
 * Adapts the project's input blocks and its project settings to whether a newly chosen device can
 * filter inputs. Both entry points, Run and Handle, lead to Execute, and Handle first lets any
 * chained processor finish its work. Execute changes nothing at once. It records a commit event
 * whose delegate does the work later: it sets the filter flag on the discrete input properties of
 * every input block in the active layer, then raises an event that removes the input-filter model
 * from the project settings or adds a new one.
 */
using System.Linq;
using System.Threading.Tasks;
using DomainTemplates;
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Elements.DynamicElements;
using ProgramRelayFBD.Models;
using IEventDispatcher = DomainTemplates.IEventDispatcher;

namespace ProgramRelayFBD.DomainLayer
{

    internal sealed class InputFilterPlatformRule : IChangeTargetPlatformRule, IExecuteChangeTargetPlatformRuleProcessor
    {
        private readonly DrawingDocument _project;
        /// <summary>
        /// Optional next processor in the chain; when it is null, Handle only runs this rule.
        /// </summary>
        private readonly IExecuteChangeTargetPlatformRuleProcessor _processor;

        public InputFilterPlatformRule(
            DrawingDocument project,
            IExecuteChangeTargetPlatformRuleProcessor? processor = default)
        {
            _project = project;
            _processor = processor;
        }

        #region IChangeTargetPlatformRule Members

        public void Run(
            DeviceDescription deviceDescription,
            IEventDispatcher eventDispatcher)
        {
            Execute(deviceDescription, eventDispatcher);
        }

        #endregion

        #region IExecuteChangeTargetPlatformRuleProcessor Members

        /// <summary>
        /// The chained processor is awaited before this rule records its own commit event, so the
        /// chained processor's events are recorded first.
        /// </summary>
        public async Task Handle(ChangeTargetPlatformRuleCommand command)
        {
            if (_processor != null)
            {
                await _processor.Handle(command);
            }

            Execute(
                command.DeviceDescription,
                command.EventDispatcher);
        }

        #endregion

        #region Private methods
        private void Execute(
            DeviceDescription deviceDescription,
            IEventDispatcher eventDispatcher)
        {
            // The work is wrapped in a delegate carried by the event, so the project and the
            // settings change only when that delegate is invoked, not when this method returns.
            eventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(
            () =>
            {
                // With no project, the block update is skipped, but the settings event below is
                // still raised.
                if (_project is not null)
                {
                    var list = _project.ActiveLayer.Nodes.OfType<BaseInputDynamicElement>().ToList();
                    // If the active layer has input blocks, their discrete filter flag follows the
                    // new device.
                    if (list.Count > 0)
                    {
                        bool canFilter = deviceDescription.CanFilterInput;
                        // Only block properties that implement IDiscreteInputProperties are
                        // touched; other input blocks keep their properties unchanged.
                        foreach (IDiscreteInputProperties properties in list.Select(item => item.Properties).OfType<IDiscreteInputProperties>())
                        {
                            properties.CanFilter = canFilter;
                        }
                    }
                }
                // The input-filter model is removed from or added to project settings, depending
                // on the new device.
                if (!deviceDescription.CanFilterInput)
                {
                    DomainEvents.Raise(new ModelTypeToRemoveFromProjectSettingsDiscoveredEvent(typeof(InputFilterModel)));
                }
                else
                {
                    DomainEvents.Raise(new ModelForAddToProjectSettingsDiscoveredEvent(new InputFilterModel()));
                }
            }));
        }

        #endregion
    }
}

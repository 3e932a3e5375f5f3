/*
 * Decides what happens to the project's date-time settings when the target device changes. The
 * rule can be called directly through Run, or as a link in a chain of change-rule processors
 * through Handle. Both paths end in Execute, which puts its work in a callback handed to the event
 * dispatcher. That callback raises a domain event to drop or to add the DateTimeModel settings,
 * depending on the new device.
 */
using System.Linq;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Models;
using IEventDispatcher = DomainTemplates.IEventDispatcher;

namespace ProgramRelayFBD.DomainLayer
{
    /// <summary>
    /// When the target device changes, keeps the clock settings of the project only for a device
    /// that can set its time, and gives them to such a device that has none.
    /// </summary>
    internal sealed class ClocksPlatformRule : IChangeTargetPlatformRule, IExecuteChangeTargetPlatformRuleProcessor
    {
        private readonly IFormView _view;
        /// <summary>
        /// Next processor in the chain. It may be null, in which case Handle goes straight to this
        /// rule.
        /// </summary>
        private readonly IExecuteChangeTargetPlatformRuleProcessor _processor;

        public ClocksPlatformRule(
            DrawingDocument project,
            IFormView view,
            IExecuteChangeTargetPlatformRuleProcessor? processor = default)
        {
            _view = view;
            _processor = processor;
        }

        public void Run(
            DeviceDescription deviceDescription,
            IEventDispatcher eventDispatcher)
        {
            Execute(deviceDescription, eventDispatcher);
        }

        public async Task Handle(ChangeTargetPlatformRuleCommand command)
        {
            if (_processor != null)
            {
                // The chain is awaited first, so this rule's callback is recorded after whatever
                // the chain records during its Handle.
                await _processor.Handle(command);
            }

            Execute(
                command.DeviceDescription,
                command.EventDispatcher);
        }

        private void Execute(
            DeviceDescription deviceDescription,
            IEventDispatcher eventDispatcher)
        {
            // The settings change only when the change is committed.
            eventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(
            () =>
            {
                if (!deviceDescription.CanSetTime)
                {
                    DomainEvents.Raise(new ModelTypeToRemoveFromProjectSettingsDiscoveredEvent(typeof(DateTimeModel)));
                }
                else if (!_view.Presenter.GetDeviceOptions<DateTimeModel>().Any())
                {
                    // Reached only for a time-capable device whose settings hold no DateTimeModel
                    // yet, so an existing model is never duplicated.
                    DomainEvents.Raise(new ModelForAddToProjectSettingsDiscoveredEvent(new DateTimeModel(_view.Device)));
                }
            }));
        }
    }
}

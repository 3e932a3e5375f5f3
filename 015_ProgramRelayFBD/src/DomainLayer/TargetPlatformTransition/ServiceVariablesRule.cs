/*
 * Brings the project's service variables in line with those the new target device describes when
 * the target platform changes. Execute compares the descriptors in the project with the device's
 * descriptors in both directions. It does not change the project itself. Instead it records
 * deferred commit events for removing the extra variables and adding the missing ones, and the
 * project changes only when those events' actions run. A warning event is raised when any variable
 * to be removed is still referenced in the scheme.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;
using Jalmenex.ExternalInterfaces;
using IEventDispatcher = DomainTemplates.IEventDispatcher;

namespace ProgramRelayFBD.DomainLayer.TargetPlatformTransition
{
    /// <summary>
    /// Правило изменения целевой платформы
    /// Добавляет и удаляет сервисные переменные схемы
    /// </summary>
    internal sealed class ServiceVariablesRule : IChangeTargetPlatformRule, IExecuteChangeTargetPlatformRuleProcessor
    {
        /// <summary>
        /// Optional next rule in the chain; when it is null, Handle runs only this rule.
        /// </summary>
        private readonly IExecuteChangeTargetPlatformRuleProcessor _processor;
        private readonly DrawingDocument _project;

        public ServiceVariablesRule(DrawingDocument project, IExecuteChangeTargetPlatformRuleProcessor processor = null)
        {
            _project = project;
            _processor = processor;
        }

        public void Run(DeviceDescription deviceDescription, IEventDispatcher eventDispatcher)
        {
            Execute(deviceDescription, eventDispatcher);
        }

        /// <summary>
        /// The chained processor runs first, so its commit events are recorded before this rule's
        /// events.
        /// </summary>
        public async Task Handle(ChangeTargetPlatformRuleCommand command)
        {
            if (_processor != null)
                await _processor.Handle(command);

            Execute(command.DeviceDescription, command.EventDispatcher);
        }

        private void Execute(DeviceDescription deviceDescription, IEventDispatcher eventDispatcher)
        {
            // Service variables are read from ManagerInfoVariables, but the ones to remove are
            // looked up through GetVariableDescriptors below.
            var projectServiceVariableDescriptors = _project.ManagerInfoVariables.GetVariables()
                .OfType<ServiceVariableInfo>()
                .Select(item => item.VariableDescriptor)
                .ToArray();
            var targetServiceVariableDescriptors = deviceDescription
                .GetServiceVariableDescriptions(Brand.Current.GetTargetsSource())
                .ToArray();

            // Except uses default equality and also drops duplicates, so each descriptor appears
            // here at most once.
            var removingVariableDescriptors = projectServiceVariableDescriptors.Except(targetServiceVariableDescriptors).ToArray();
            if (removingVariableDescriptors.Any())
            {
                var variablesToRemove = _project.GetVariableDescriptors()
                    .OfType<ServiceVariableInfo>()
                    .Where(item => removingVariableDescriptors.Contains(item.VariableDescriptor))
                    .ToArray();

                // The warning lists the group names of all descriptors being removed, not only the
                // ones that are referenced.
                if (ShouldNotifyOnVariablesRemoving(variablesToRemove))
                {
                    string? removingItemsDescription = GetRemovingItemsDescription(removingVariableDescriptors);
                    DomainEvents.RaiseWithDeferredCreation(
                       () => new ComponentToRemoveOnTargetPlatformChangingEvent(removingItemsDescription));
                }

                // The lambda captures the arrays built now, so the commit removes exactly the
                // variables found at this point.
                eventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(() => RemoveServiceVariablesFromProject(variablesToRemove)));
            }

            var addingVariableDescriptors = targetServiceVariableDescriptors.Except(projectServiceVariableDescriptors).ToArray();
            if (addingVariableDescriptors.Any())
                eventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(() => AddServiceVariablesToProject(addingVariableDescriptors)));
        }

        private static bool ShouldNotifyOnVariablesRemoving(ServiceVariableInfo[] variables)
        {
            return variables.Any(item => item.GetReferences().Any());
        }

        /// <summary>
        /// Descriptors are removed first, then every drawn reference element and its connectors are
        /// taken off the active layer. Connectors go before their element. References of other
        /// kinds are left in place.
        /// </summary>
        private void RemoveServiceVariablesFromProject(ServiceVariableInfo[] variablesToRemove)
        {
            _project.RemoveVariableDescriptors(variablesToRemove);

            var references = variablesToRemove.SelectMany(item => item.GetReferences());
            var variableReferenceElements = references.OfType<VariableReferenceFromDocument>();
            foreach (var variableReferenceElement in variableReferenceElements)
            {
                var routableConnectors = variableReferenceElement.Element.GetConnectors();
                foreach (var routableConnector in routableConnectors)
                    _project.ActiveLayer.RemoveChild(routableConnector);

                _project.ActiveLayer.RemoveChild(variableReferenceElement.Element);
            }
        }

        private void AddServiceVariablesToProject(VariableDescription[] addingVariableDescriptors)
        {
            // Each new variable is bound to this project's UniqueId. The sequence is lazy and is
            // enumerated only by AddVariableDescriptors.
            var serviceVariablesToAdd = addingVariableDescriptors
                .Select(variableDescription =>
                    new ServiceVariableInfo(variableDescription, _project.UniqueId));

            _project.AddVariableDescriptors(serviceVariablesToAdd);
        }

        private static string GetRemovingItemsDescription(VariableDescription[] removingVariableDescriptors)
        {
            // Each distinct group name is wrapped in bold tags and guillemets, so groups A, A, B
            // give two entries joined by a comma, which are then placed into the warning format
            // string.
            var itemNames = removingVariableDescriptors
                .Select(item => item.GroupName)
                .Distinct()
                .Select(item => $"<b>«{item}»</b>");
            var itemNamesJoined = string.Join(", ", itemNames);
            var removingItemsDescription = string.Format(Resources.ServiceVariableToRemoveWarning, itemNamesJoined);
            return removingItemsDescription;
        }
    }
}

/*
 * Removes Modbus devices in master-slave mode whose interface the new target platform does not
 * offer, together with what depends on them. After the previous processor runs, the new device
 * family must be a ContainersVer2System. Devices whose interface type is absent from that system's
 * interfaces are collected. For those devices, variable references are reported through a deferred
 * event and dependent network variables are announced and queued for removal in one commit. A
 * second commit then removes the devices from the project settings repository, and each commit
 * runs only when the recorded event is executed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.TargetPlatformTransition;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;
using IEventDispatcher = DomainTemplates.IEventDispatcher;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.TargetPlatformTransition
{
    internal sealed class SlaveDeviceRule : IExecuteChangeTargetPlatformRuleProcessor
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
        private readonly ISelectReferencesFromRemoteDevicesService _selectReferencesFromRemoteDevicesService;
        private readonly ISelectNetworkVariablesService _selectNetworkVariablesService;
        private readonly DrawingDocument _project;
        private readonly IExecuteChangeTargetPlatformRuleProcessor _previousProcessor;

        public SlaveDeviceRule(IProjectSettingsModelRepository projectSettingsModelRepository,
            ISelectReferencesFromRemoteDevicesService selectReferencesFromRemoteDevicesService,
            ISelectNetworkVariablesService selectNetworkVariablesService,
            DrawingDocument project,
            IExecuteChangeTargetPlatformRuleProcessor previousProcessor = null)
        {
            _projectSettingsModelRepository = projectSettingsModelRepository;
            _selectReferencesFromRemoteDevicesService = selectReferencesFromRemoteDevicesService;
            _selectNetworkVariablesService = selectNetworkVariablesService;
            _project = project;
            _previousProcessor = previousProcessor;
        }

        public async Task Handle(ChangeTargetPlatformRuleCommand command)
        {
            if (_previousProcessor != null)
            {
                await _previousProcessor.Handle(command);
            }

            // Any other device family makes the rule fail with InvalidOperationException instead
            // of skipping.
            if (command.DeviceDescription.DeviceFamily is not ContainersVer2System system) 
                throw new InvalidOperationException();

            // A set of the interface types the new system exposes, so each device check is a
            // lookup.
            var supportedInterfaceTypes = system.DeviceInterfaces.Select(item => item.InterfaceType).ToHashSet();
            // Example: devices on interfaces RS1 and RS2 in MasterSlave mode against a system
            // exposing only RS1 leaves only the RS2 device; devices in other modes are never
            // removed by this rule.
            var notSupportedDevices = _projectSettingsModelRepository.GetAllModbusDevices()
                .Where(item => item.Mode == Rs485Mode.MasterSlave)
                .Where(item => !supportedInterfaceTypes.Contains(item.GetInterfaceType()))
                .ToArray();

            // With nothing unsupported, no events or commits are produced at all.
            if (notSupportedDevices.Length == 0)
                return;

            // Reporting references and network variables comes before recording the device-removal
            // commit, so the variable commit is recorded ahead of it in the dispatcher.
            RemoveVariableReferencesFromRemoteDevices(notSupportedDevices);
            RemoveNetworkVariablesByDevices(notSupportedDevices, command.EventDispatcher);
            command.EventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(() => RemoveNotSupportedDevices(notSupportedDevices)));
        }

        private void RemoveNotSupportedDevices(IEnumerable<IModbusDevice> devices)
        {
            foreach (var device in devices)
            {
                _projectSettingsModelRepository.Remove(device);
            }
        }

        private void RemoveVariableReferencesFromRemoteDevices(IEnumerable<IModbusDevice> devices)
        {
            // Materialised so the deferred event factory captures a fixed list.
            List<BaseReferenceToVariableDescriptor> referencesToRemove = _selectReferencesFromRemoteDevicesService.SelectReferencesFrom(devices).ToList();

            if (referencesToRemove.Any())
            {
                DomainEvents.RaiseWithDeferredCreation(() => new VariableReferencesToRemoveFoundEvent(referencesToRemove));
            }
        }

        /// <summary>
        /// Takes a read-only list because devices is enumerated again later, when the description
        /// text is built.
        /// </summary>
        private void RemoveNetworkVariablesByDevices(IReadOnlyList<IModbusDevice> devices, IEventDispatcher eventDispatcher)
        {
            var networkVariablesToRemove = _selectNetworkVariablesService.SelectByDevices(devices).ToArray();
            if (!networkVariablesToRemove.Any())
            {
                return;
            }

            // The description is built now, while the device list is at hand, not when the
            // deferred event is created.
            var removingItemsDescription = GetRemovingItemsDescription();
            DomainEvents.RaiseWithDeferredCreation(() => new ComponentToRemoveOnTargetPlatformChangingEvent(removingItemsDescription));

            eventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(() =>
            {
                // Only BaseVariableInfo items are processed; anything else returned by the
                // selection service is ignored by the commit.
                var networkVariables = networkVariablesToRemove.OfType<BaseVariableInfo>().ToArray();
                foreach (var variable in networkVariables)
                {
                    // Diagram elements and their connectors go first; the reference links are cut
                    // afterwards.
                    RemoveReferencesFromActiveLayer(variable);

                    // Copied to an array because RemoveVariableReference changes the collection
                    // being walked.
                    var references = variable.GetReferences().ToArray();
                    foreach (var reference in references)
                    {
                        variable.RemoveVariableReference(reference);
                        // Both sides are cleared: the variable drops the reference and the
                        // reference drops its target.
                        reference.ClearReference();
                    }
                }
                
                // Descriptors are removed last, once nothing refers to them.
                _project.RemoveVariableDescriptors(networkVariables);
            }));

            string GetRemovingItemsDescription()
            {
                // Example: devices named "A", "A" and "B" give "<b>«A»</b>, <b>«B»</b>", which is
                // inserted into the resource format string.
                var deviceNames = devices.Select(item => item.Name).Distinct().Select(item => $"<b>«{item}»</b>");
                var listOfDevices = string.Join(", ", deviceNames);
                return string.Format(Resources.DeviceAndNetworkVariables, listOfDevices);
            }

            void RemoveReferencesFromActiveLayer(BaseVariableInfo variable)
            {
                // Only references placed in the document have diagram elements to remove from the
                // active layer.
                var references = variable.GetReferences().OfType<VariableReferenceFromDocument>();

                foreach (var networkVariableReference in references)
                {
                    foreach (var routableConnector in networkVariableReference.Element.GetConnectors())
                    {
                        _project.ActiveLayer.RemoveChild(routableConnector);
                    }

                    _project.ActiveLayer.RemoveChild(networkVariableReference.Element);
                }
            }
        }
    }
}

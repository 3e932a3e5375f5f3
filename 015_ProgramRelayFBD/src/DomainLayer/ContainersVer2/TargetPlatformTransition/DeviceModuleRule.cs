/*
 * Reacts to a change of target platform by keeping or dropping the project's device modules.
 * Handle first runs the optional previous processor in the chain, then tests the new device
 * description against the device-modules specification. If the device passes, the existing
 * extension modules are only announced through an event. If it fails, three things happen:
 * references to variables inside the modules are reported through a deferred domain event; a
 * commit is recorded whose action removes the modules from the document; and the
 * DeviceExtensionModel type is marked for removal from project settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using IEventDispatcher = DomainTemplates.IEventDispatcher;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.TargetPlatformTransition
{
    public class DeviceModuleRule : IExecuteChangeTargetPlatformRuleProcessor
    {
        /// <summary>
        /// Modules currently in the project, used both to announce and to remove them; unlike the
        /// other dependencies it is not null-checked.
        /// </summary>
        private readonly IEnumerable<IDeviceModuleModelInfo> _deviceModules;
        private readonly ISpecification<DeviceDescription> _deviceWithDeviceModulesSpecification;
        private readonly IRemoveDeviceModulesService _removeDeviceModulesService;
        private readonly ISelectReferencesFromDeviceModulesService _selectReferencesFromDeviceModulesService;
        private readonly IExecuteChangeTargetPlatformRuleProcessor _processor;

        public DeviceModuleRule(IEnumerable<IDeviceModuleModelInfo> deviceModules, 
            ISpecification<DeviceDescription> deviceWithDeviceModulesSpecification, 
            IRemoveDeviceModulesService removeDeviceModulesService,
            ISelectReferencesFromDeviceModulesService selectReferencesFromDeviceModulesService,
            IExecuteChangeTargetPlatformRuleProcessor processor = null)
        {
            _deviceWithDeviceModulesSpecification = deviceWithDeviceModulesSpecification ?? throw new ArgumentNullException(nameof(deviceWithDeviceModulesSpecification));
            _removeDeviceModulesService = removeDeviceModulesService ?? throw new ArgumentNullException(nameof(removeDeviceModulesService));
            _selectReferencesFromDeviceModulesService = selectReferencesFromDeviceModulesService ?? throw new ArgumentNullException(nameof(selectReferencesFromDeviceModulesService));
            _deviceModules = deviceModules;
            _processor = processor;
        }
        public async Task Handle(ChangeTargetPlatformRuleCommand command)
        {
            // Rules form a chain through this optional processor, so earlier rules record their
            // events before this one does.
            if (_processor != null)
            {
                await _processor.Handle(command);
            }

            if (_deviceWithDeviceModulesSpecification.IsSatisfied(command.DeviceDescription))
            {
                NotifyOnExistingDeviceModules(command.EventDispatcher);
            }
            else
            {
                RemoveExistingDeviceModules(command.EventDispatcher);
            }
        }

        private void NotifyOnExistingDeviceModules(IEventDispatcher eventDispatcher)
        {
            // Only DeviceExtensionModel items count here; other module types in the collection are
            // neither announced nor cause an event.
            if (_deviceModules.OfType<DeviceExtensionModel>().Any())
            {
                eventDispatcher.RecordEvent(new DeviceExtensionModelsAddedToProjectEvent(_deviceModules.OfType<DeviceExtensionModel>()));
            }
        }

        private void RemoveExistingDeviceModules(IEventDispatcher eventDispatcher)
        {
            // References are reported before the commit is recorded, so the report is ready before
            // any removal is committed.
            RemoveVariableReferencesFromDeviceModules();
            // The removal sits inside a lambda, so nothing changes in the document until whoever
            // handles the commit event invokes it.
            eventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(() => _removeDeviceModulesService.RemoveDeviceModulesFromDocument(_deviceModules)));
            eventDispatcher.RecordEvent(new ModelTypeToRemoveFromProjectSettingsDiscoveredEvent(typeof(DeviceExtensionModel)));
        }

        private void RemoveVariableReferencesFromDeviceModules()
        {
            // Materialised once so the Any check and the event built later by the deferred factory
            // use the same list.
            var referencesToRemove = _selectReferencesFromDeviceModulesService.SelectReferencesFromDeviceModules().ToList();
            if (referencesToRemove.Any())
            {
                DomainEvents.RaiseWithDeferredCreation(() => new VariableReferencesToRemoveFoundEvent(referencesToRemove));
            }
        }
    }
}

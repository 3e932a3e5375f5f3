/*
 * Target-platform change rule for device modules that runs in two stages. Handle immediately
 * collects variable references into the modules and raises an event listing them if there are any.
 * It then records a commit event carrying RemoveDeviceModuleModels, so the modules are removed
 * from the document, and their model type is reported for removal from project settings, only when
 * that callback is invoked. Handle runs synchronously and returns a completed task.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DomainTemplates;
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.TargetPlatformTransition
{
    public class DeviceModuleRule : IExecuteChangeTargetPlatformRuleProcessor
	{
		private readonly IReadOnlyList<IDeviceModuleModelInfo> _deviceModules;
		private readonly IRemoveDeviceModulesService _removeDeviceModulesService;
		private readonly ISelectReferencesFromDeviceModulesService _selectReferencesFromExternalDevicesService;

		public DeviceModuleRule(
			IEnumerable<IDeviceModuleModelInfo> deviceModules,
			IRemoveDeviceModulesService removeDeviceModulesService,
			ISelectReferencesFromDeviceModulesService selectReferencesFromExternalDevicesService)
		{
			// The module list is copied here, so later changes to the source sequence do not
			// change which modules are processed.
			_deviceModules = deviceModules.ToList();
			_removeDeviceModulesService = removeDeviceModulesService ?? throw new System.ArgumentNullException(nameof(removeDeviceModulesService));
			_selectReferencesFromExternalDevicesService = selectReferencesFromExternalDevicesService ?? throw new System.ArgumentNullException(nameof(selectReferencesFromExternalDevicesService));
        }

		public Task Handle(ChangeTargetPlatformRuleCommand command)
        {
			RemoveVariableReferencesFromDeviceModules();
			command.EventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(RemoveDeviceModuleModels));
			return Task.CompletedTask;
        }

		private void RemoveVariableReferencesFromDeviceModules()
		{
			var referencesToRemove = _selectReferencesFromExternalDevicesService.SelectReferencesFrom(_deviceModules).ToList();
			if (referencesToRemove.Any())
			{
				// No event is raised when the search finds nothing, so listeners never receive an
				// empty list.
				DomainEvents.RaiseWithDeferredCreation(() => new VariableReferencesToRemoveFoundEvent(referencesToRemove));
			}
		}

		private void RemoveDeviceModuleModels()
		{
			_removeDeviceModulesService.RemoveDeviceModulesFromDocument(_deviceModules);
			// The type comes from the first module only and is null when the list is empty; the
			// lambda defers creating the event.
			DomainEvents.RaiseWithDeferredCreation(() => new ModelTypeToRemoveFromProjectSettingsDiscoveredEvent(_deviceModules.FirstOrDefault()?.GetType()));
		}
	}
}

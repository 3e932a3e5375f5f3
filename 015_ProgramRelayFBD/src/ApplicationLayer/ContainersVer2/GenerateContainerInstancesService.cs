/*
 * Writes container instances from the project's device models. For the main device, recorded
 * rollbacks run first, then each recorded container change is applied to the container loaded from
 * the repository and stored back. Extension modules are regenerated from scratch into a shared
 * modules directory. Every container template of each module's family gets the module's changes, a
 * slot-specific catalog name, slot parameter, Modbus start register and ids, and an instance name
 * before it is saved as an .exp file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.ProgrammableRelay.Containers;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	public class GenerateContainerInstancesService
	{
		private const string DeviceModulesDirectoryName = "_DeviceModules";

		private readonly IDescriptionItemRepository _descriptionItemRepository;
		private readonly IProjectSettingsModelRepository _deviceAdjustmentOptionsRepo;
		private readonly RollBackContainerChangesService _rollBackContainerChangesService;
		private readonly IContainerChangesModelRepository _containerChangeModelsRepository;
		private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

		public GenerateContainerInstancesService(IDescriptionItemRepository descriptionItemRepository, IProjectSettingsModelRepository deviceAdjustmentOptionsRepo, RollBackContainerChangesService rollBackContainerChangesService, IContainerChangesModelRepository containerChangeModelsRepository, IDeviceDescriptionRepository deviceDescriptionRepository)
		{
			_descriptionItemRepository = descriptionItemRepository;
			_deviceAdjustmentOptionsRepo = deviceAdjustmentOptionsRepo;
			_rollBackContainerChangesService = rollBackContainerChangesService ?? throw new ArgumentNullException("rollBackContainerChangesService");
			_containerChangeModelsRepository = containerChangeModelsRepository;
			_deviceDescriptionRepository = deviceDescriptionRepository;
		}

		public void Generate(IContainerRepository containerRepository)
		{
			GenerateMainDeviceContainerInstances(containerRepository);
			GenerateDeviceExtensionContainerInstances();
		}

		private void GenerateMainDeviceContainerInstances(IContainerRepository containerRepository)
		{
			var mainDeviceModel = _deviceAdjustmentOptionsRepo.GetMainDeviceInstance();

			if (mainDeviceModel == null) return;

			var containerSystem = _deviceDescriptionRepository.LoadMainDeviceFamily();

			// ToList takes a snapshot, so removing rolling-back models inside the loop cannot
			// disturb the enumeration of ContainerDifferences.
			foreach (var rollBackContainerModel in mainDeviceModel.ContainerDifferences.OfType<RollingBackContainerModel>().ToList())
			{
				_rollBackContainerChangesService.RollBackByContainerName(rollBackContainerModel.ContainerName, containerSystem);
				_containerChangeModelsRepository.RemoveRollingBackModels(rollBackContainerModel.DeviceInstanceUId, rollBackContainerModel.ContainerName);
			}

			// Only IContainerModel entries are applied, and each one is stored right after its
			// values are updated.
			foreach (var modelChanges in mainDeviceModel.ContainerDifferences.OfType<IContainerModel>())
			{
				var containerDescriptor = containerRepository.LoadContainerByName(modelChanges.ContainerName);
				containerDescriptor.UpdateDescriptorNodeValues(modelChanges.GetValues());
				containerRepository.StoreContainer(containerDescriptor);
			}
		}

		private void GenerateDeviceExtensionContainerInstances()
		{
			var deviceModels = _deviceAdjustmentOptionsRepo.GetDeviceExtensionModels().OfType<DeviceExtensionModel>().ToList();
			if (!deviceModels.Any()) return;
			var containerSystem = _deviceDescriptionRepository.LoadMainDeviceFamily();
			var modulesDirectoryPath = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, containerSystem.BaseDirectory, DeviceModulesDirectoryName);
			// With at least one extension model, the whole directory is deleted before writing, so
			// files of modules no longer in the project do not survive. With none, the method has
			// already returned and the directory is left as it is.
			if (Directory.Exists(modulesDirectoryPath)) Directory.Delete(modulesDirectoryPath, true);

			foreach (var deviceModel in deviceModels)
			{
				var family = deviceModel.DeviceDescription.DeviceFamily as ContainersVer2System;

				// A family that is not a ContainersVer2System stops generation; files already
				// written for earlier models stay in the directory.
				if (family == null) throw new InvalidOperationException();

				foreach (var rollBackContainerModel in deviceModel.ContainerDifferences.OfType<RollingBackContainerModel>().ToList())
				{
					_rollBackContainerChangesService.RollBackByContainerName(rollBackContainerModel.ContainerName, family);
					_containerChangeModelsRepository.RemoveRollingBackModels(rollBackContainerModel.DeviceInstanceUId, rollBackContainerModel.ContainerName);
				}

				var deviceInstanceDifferences = deviceModel.ContainerDifferences.OfType<IContainerModel>().ToList();

				foreach (var containerDescription in family.ContainerDescriptions)
				{
					// Templates are read from the extension family's base directory, while output
					// goes under the main family's base directory.
					var detailFileName = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, family.BaseDirectory, containerDescription.DetailDescriptorFileName);
					var items = _descriptionItemRepository.LoadFromTemplateIfExist(detailFileName).ToList();
					UpdateContainerInstanceItems(items, deviceInstanceDifferences, deviceModel, family.SlotParameterId);
					var instanceFileName = Path.Combine(modulesDirectoryPath, items.GetContainerName() + ".exp");
					_descriptionItemRepository.StoreToFile(items, instanceFileName);
				}
			}
		}

		private static void UpdateContainerInstanceItems(IEnumerable<DescriptionItem> items, IEnumerable<IContainerModel> differences, DeviceExtensionModel model, string slotParameterId)
		{
			// загрузить пользовательские настройки, если чтото было меняли в описании контейнера
			// обновить имя контейнера по уникальному идентификатору инстанса устройства
			var itemsList = items.ToList();
			var containerName = itemsList.GetContainerName();
			// The template name is kept because change lookup matches on it. The instance name is
			// computed up front but only applied at the end.
			var instanceContainerName = DescriptionItem.CreateInstanceContainerName(containerName, model.ContainerModificator);
			LoadContainerDifferences(itemsList, containerName, differences);
			UpdateRootNodeCatalogName(itemsList, model.ContainerModificator);
			// This must run before UpdateUniqueIds, so the slot parameter is still found by its
			// template id in M0x0d before slot numbers are added to every id.
			UpdateParameterValue(slotParameterId, itemsList, model.ContainerModificator.ToString());

			// Only modules in a slot above 0 get their Modbus start register and ids shifted; slot
			// 0 keeps the template values as written.
			if (model.SlotNumber > 0)
			{
				UpdateModbusRegisterOffset(itemsList, model.SlotNumber);
				UpdateUniqueIds(itemsList, model.SlotNumber);
			}

			itemsList.SetContainerName(instanceContainerName);
		}

		private static void LoadContainerDifferences(IEnumerable<DescriptionItem> items, string containerName, IEnumerable<IContainerModel> containerDifferences)
		{
			var specification = new ChangesByContainerNameSpecification(containerName);
			// The first change model whose container name satisfies the specification is applied;
			// without one, the template values stay.
			var containerModel = containerDifferences.FirstOrDefault(specification.IsSatisfied);

			if (containerModel == null) return;

			items.UpdateDescriptorNodeValues(containerModel.GetValues());
		}

		private static void UpdateRootNodeCatalogName(IEnumerable<DescriptionItem> items, uint position)
		{
			var rootSection = items.GetItemWithChildren().GetRootDescriptorSection();
			var oldCatalogName = rootSection.GetCurrentCultureDisplayName();
			// Inserts before the last character of the current-culture name. An old name of 'ABC)'
			// becomes 'ABC, ' plus the formatted slot text, then ')'. An empty name gives index
			// -1, and Insert throws.
			var newCatalogName = oldCatalogName.Insert(oldCatalogName.Length - 1, ", " + string.Format(Resources.SlotWithNumber, position));
			rootSection.SetCurrentCultureDisplayName(newCatalogName);
		}

		private static void UpdateModbusRegisterOffset(IEnumerable<DescriptionItem> items, uint slot)
		{
			// Single requires exactly one AUTOPARAM node and throws otherwise.
			var autoParam = items.GetItemWithChildren().GetNodes("AUTOPARAM").Single();
			var startRegister = autoParam.GetPropertyValue("START_MODBUS_REGISTER").ParseWithHexRecognitionAsInt();
			var offset = autoParam.GetPropertyValue("EXP_OFFSET").ParseWithHexRecognitionAsInt();
			// The start register moves by one offset per slot. With start 0x100, offset 0x20 and
			// slot 2, the result is 256 + 32*2 = 320, stored back as "0x140" in upper-case hex.
			var newModbusRegister = startRegister + offset*slot;
			autoParam.SetPropertyValue("START_MODBUS_REGISTER", $"0x{newModbusRegister:X}");
		}

		private static void UpdateUniqueIds(IEnumerable<DescriptionItem> items, uint slot)
		{
			// Each DESCRIPTOR's M0x0d is parsed as a decimal int and raised by the slot number, so
			// 1200 in slot 3 becomes 1203. A non-numeric value makes int.Parse throw.
			foreach (var param in items.GetItemWithChildren().GetNodes("DESCRIPTOR"))
				param.SetPropertyValue("M0x0d", (int.Parse(param.GetPropertyValue("M0x0d")) + slot).ToString());
		}

		private static void UpdateParameterValue(string parameterId, IEnumerable<DescriptionItem> items, string parameterValue)
		{
			// First throws InvalidOperationException when no DESCRIPTOR has M0x0d equal to
			// parameterId. Otherwise the first match gets its M0x06 set to the given value.
			items.GetItemWithChildren().GetNodes("DESCRIPTOR").First(item => item.GetPropertyValue("M0x0d").Equals(parameterId)).SetPropertyValue("M0x06", parameterValue);
		}
	}
}

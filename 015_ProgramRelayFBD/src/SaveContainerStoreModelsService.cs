/*
 * Stores changed container models for a device instance and records linker changes for linked
 * properties. Nothing happens when every incoming model is already stored. Otherwise each model is
 * stored, and the link description's CONTAINERS and LINKS sections are loaded. For each container
 * with a linker variable name, each changed value is resolved to a node index and node value, and
 * one Remove linker change is stored for each link modifier on that point whose name matches the
 * changed property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD
{
	public sealed class SaveContainerStoreModelsService : ISaveContainerStoreModelsService
	{
		public SaveContainerStoreModelsService(IContainerChangesModelRepository containerChangeModelsRepository, ILinkerDescriptionItemRepository linkerDescriptionItemRepo, IContainerTemplateRepository containerTemplateRepository, IFindNodeIndexService findNodeIndexService, IFindNodeValueService findNodeValueService, IDeviceDescriptionRepository deviceDescriptionRepository)
		{
			this._containerChangeModelsRepository = containerChangeModelsRepository;
			this._linkerDescriptionItemRepo = linkerDescriptionItemRepo;
			this._containerTemplateRepository = containerTemplateRepository;
			this._findNodeIndexService = findNodeIndexService;
			this._findNodeValueService = findNodeValueService;
			this._deviceDescriptionRepository = deviceDescriptionRepository;
		}

		public void SaveByDeviceInstance(Guid deviceInstanceUId, IEnumerable<IContainerModel> containerModels)
		{
			List<IContainerModel> modelsList = containerModels.ToList<IContainerModel>();
			List<IContainerModel> oldModelsList = this._containerChangeModelsRepository.LoadAllByDeviceInstanceId(deviceInstanceUId).ToList<IContainerModel>();
			// Uses the models' equality to compare with what is stored; an empty input also
			// satisfies All, so nothing is stored.
			if (modelsList.All((IContainerModel item) => oldModelsList.Contains(item)))
			{
				return;
			}
			foreach (IContainerModel containerModel in modelsList)
			{
				this._containerChangeModelsRepository.Store(containerModel, deviceInstanceUId);
			}
			List<DescriptionItem> linkDescriptionItems = this._linkerDescriptionItemRepo.LoadLinkDescriptionItems().ToList<DescriptionItem>();
			// SingleOrDefault throws if the link description holds more than one CONTAINERS node.
			ContainersSection containersSection = new ContainersSection(linkDescriptionItems.GetNodes("CONTAINERS").SingleOrDefault<DescriptionItem>());
			DescriptionItem descriptionItem = linkDescriptionItems.GetNodes("LINKS").SingleOrDefault<DescriptionItem>();
			// A LINKS section is required once models have been stored; without it the method
			// throws after storing them.
			if (descriptionItem == null)
			{
				throw new InvalidOperationException();
			}
			foreach (IGrouping<string, IContainerModel> grouping in from item in modelsList
			group item by item.ContainerName)
			{
				string key = grouping.Key;
				string variableNameByContainerName = containersSection.GetVariableNameByContainerName(key);
				// Containers with no variable name keep their stored models but get no linker
				// changes.
				if (variableNameByContainerName != null)
				{
					foreach (DescriptionNodeValue change in grouping.SelectMany((IContainerModel item) => item.GetValues()))
					{
						// The template is loaded again for every changed value; a missing template
						// throws.
						ContainerDescriptor containerDescriptor = this._containerTemplateRepository.LoadContainerByName(key, this._deviceDescriptionRepository);
						if (containerDescriptor == null)
						{
							throw new InvalidOperationException();
						}
						string parameterId = change.ParameterId.ToString();
						int valueIndex = this._findNodeIndexService.FindByParameterId(parameterId, containerDescriptor);
						string nodeValue = this._findNodeValueService.FindByNodeIndex(valueIndex, containerDescriptor);
						ParameterLocation parameterLocation = new ParameterLocation(key, change.ParameterId);
						LinkPoint linkPoint = LinkPoint.AsContainerNodeWithValueAndIndex(variableNameByContainerName, valueIndex, nodeValue);
						// Modifier names are compared case-sensitively against the changed
						// property name.
						foreach (Modifier modifier in from item in descriptionItem.GetContainerLinksWithModifiers(linkPoint)
						where string.Equals(item.Name, change.PropertyName, StringComparison.InvariantCulture)
						select item)
						{
							// One Remove entry is stored per matching modifier, and each entry is
							// built from the change rather than from the modifier.
							this._containerChangeModelsRepository.StoreLinkerChange(new LinkerChange(ModifierEntry.FromDescriptionNodeValue(change), parameterLocation, LinkerChangeAction.Remove), deviceInstanceUId);
						}
					}
				}
			}
		}

		private readonly IContainerChangesModelRepository _containerChangeModelsRepository;

		private readonly ILinkerDescriptionItemRepository _linkerDescriptionItemRepo;

		private readonly IContainerTemplateRepository _containerTemplateRepository;

		private readonly IFindNodeIndexService _findNodeIndexService;

		private readonly IFindNodeValueService _findNodeValueService;

		private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;
	}
}

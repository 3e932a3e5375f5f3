/*
 * Produces a container name for a device instance fetched by id from the project settings
 * repository. When its ContainerModificator is zero the name comes back unchanged; otherwise
 * CreateInstanceContainerName combines the name with the modificator.
 */
using System;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	public class GenerateContainerInstanceNameService : IGenerateContainerNameService
	{
		private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

		public GenerateContainerInstanceNameService(IProjectSettingsModelRepository projectSettingsModelRepository)
		{
			_projectSettingsModelRepository = projectSettingsModelRepository;
		}

		public string GenerateByDeviceInstanceUId(Guid modelId, string containerName)
		{
			var deviceInstance = _projectSettingsModelRepository.GetDeviceInstancelById(modelId);

			if (deviceInstance.ContainerModificator == 0) return containerName;

			return Jalmenex.DeviceContainersVer2.DescriptionItem.CreateInstanceContainerName(containerName, deviceInstance.ContainerModificator);
		}
	}
}

using System;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	public class GenerateContainerParameterPathService : IGenerateContainerParameterPathService
	{
		private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

		public GenerateContainerParameterPathService(IProjectSettingsModelRepository projectSettingsModelRepository)
		{
			_projectSettingsModelRepository = projectSettingsModelRepository;
		}

		/// <summary>
		/// A modificator of 0 keeps the path. Any other value puts the slot of the device instance
		/// before it, as ContainerInstanceParameterPathGenerator does.
		/// </summary>
		public string GetInstancePath(Guid modelId, string path)
		{
			var deviceInstance = _projectSettingsModelRepository.GetDeviceInstancelById(modelId);

			if (deviceInstance.ContainerModificator == 0) return path;

			return string.Format(Resources.SlotWithNumber, deviceInstance.ContainerModificator) + "->" + path;
		}
	}
}

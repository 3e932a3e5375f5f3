/*
 * Finds a parameter's type from a reference to a container parameter. The container template is
 * loaded by its name, and the property section is found by the parameter's unique id. That section
 * is converted to a ParameterType, and a missing section is an error.
 */
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.Properties;
using System;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	/// <summary>
	/// 	Сервис для поиска сущности Parameter по запросу
	/// </summary>
	public sealed class FindParameterTypeService : IFindParameterTypeService
	{
		private readonly IContainerRepository _containerRepository;
		private readonly IFindParameterPropertyService _findParameterPropertyService;

		public FindParameterTypeService(IContainerRepository containerRepository, IFindParameterPropertyService findParameterPropertyService)
		{
			_containerRepository = containerRepository;
			_findParameterPropertyService = findParameterPropertyService;
		}

		/// <summary>
		/// 	<see cref="IFindParameterTypeService.FindByReferenceFromContainer" />
		/// </summary>
		public ParameterType FindByReferenceFromContainer(VariableReferenceFromContainerParameter reference)
		{
			int parameterId = reference.Parameter.ParameterUniqueId;

			// The template is loaded by container name on every call; nothing is cached here.
			ContainerDescriptor containerScheme = _containerRepository.LoadContainerTemplateByName(reference.Parameter.ContainerName);

			// A null section throws InvalidOperationException, and the message includes the
			// parameter id.
			PropertySection parameterPropertiesSection = _findParameterPropertyService.FindPropertyByParameterId(parameterId, containerScheme)
				?? throw new InvalidOperationException(string.Format(Resources.PropertySectionNotFoundByParameterId, parameterId));

			// The type is built only from the found property section.
			return ParameterType.FromPropertySection(parameterPropertiesSection);
		}
	}
}

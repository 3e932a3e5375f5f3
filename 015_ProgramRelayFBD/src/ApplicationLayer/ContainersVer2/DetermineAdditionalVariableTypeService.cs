/*
 * Finds the variable type of a logic variable tied to a container parameter. The container
 * template is loaded under the template name derived from the parameter's container name. The
 * parameter's descriptor is looked up by its unique id in the template's descriptor sections, the
 * property for that descriptor is found in the template, and its type name and size are converted
 * into a VariableType.
 */
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// Тип добавленной переменной, через которую логика связана с параметром контейнера: тип
    /// переменной, в которую помещается значение свойства этого параметра в шаблоне контейнера.
    /// </summary>
    internal sealed class DetermineAdditionalVariableTypeService : IDetermineAdditionalVariableTypeService
    {
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly IFindParameterDescriptorService _findParameterDescriptorService;
        private readonly IFindParameterPropertyService _findParameterPropertyService;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

        public DetermineAdditionalVariableTypeService(IContainerTemplateRepository containerTemplateRepository,
            IFindParameterDescriptorService findParameterDescriptorService,
            IFindParameterPropertyService findParameterPropertyService,
            IDeviceDescriptionRepository deviceDescriptionRepository)
        {
            // Each dependency is checked for null once here, so the lookups below use the fields
            // without checking them again.
            _containerTemplateRepository = containerTemplateRepository ?? throw new ArgumentNullException(nameof(containerTemplateRepository));
            _findParameterDescriptorService = findParameterDescriptorService ?? throw new ArgumentNullException(nameof(findParameterDescriptorService));
            _findParameterPropertyService = findParameterPropertyService ?? throw new ArgumentNullException(nameof(findParameterPropertyService));
            _deviceDescriptionRepository = deviceDescriptionRepository ?? throw new ArgumentNullException(nameof(deviceDescriptionRepository));
        }

        /// <summary>
        /// Параметр, которого нет в шаблоне контейнера, останавливает компиляцию.
        /// </summary>
        public VariableType GetByReferenceFromContainer(VariableReferenceFromContainer reference)
        {
            if (reference == null) throw new ArgumentNullException(nameof(reference));

            // The type is read from the template, not from a device instance, so references with
            // the same container name and parameter id always give the same type.
            var container = _containerTemplateRepository.LoadContainerByName(
                DescriptionItem.GetTemplateContainerName(reference.Parameter.ContainerName), _deviceDescriptionRepository);
            // The id is compared in its string form; when no descriptor matches, the resource
            // message is filled with the id and the name of the loaded template.
            var descriptor = _findParameterDescriptorService.FindByParameterId(
                    reference.Parameter.ParameterUniqueId.ToString(), container.GetDescriptorsSections())
                ?? throw new CompilerException(string.Format(Properties.Resources.ContainerParameterNotFound,
                    reference.Parameter.ParameterUniqueId, container.Name));
            var property = _findParameterPropertyService.FindByDescriptorSection(descriptor, container);
            // The converter takes both the type name and the size as text, so the numeric size is
            // turned into a string first.
            return ParameterTypeConverter.ConvertToVariableType(property.TypeName, property.TypeSize.ToString());
        }
    }
}

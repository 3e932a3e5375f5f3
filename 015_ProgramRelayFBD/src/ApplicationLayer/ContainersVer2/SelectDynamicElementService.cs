/*
 * Builds the property-grid rows for a selected input or output element. It takes the main device's
 * input or output descriptions by the element's kind and finds the one whose variable index equals
 * the element's index. That description's InputOutputDescription extension names a container, and
 * the container's template, descriptor tree, current-culture strings and saved changes for the
 * project's device are loaded once. Each parameter model of the element is then matched to its
 * descriptor and property section by parameter id, which give its type, converters and limits. Any
 * lookup that fails throws InvalidOperationException and no rows are returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.DeviceContainersVer2.Template;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using ProgramRelayFBD.Elements.DynamicElements;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// What the property grid shows of a selected input or output of the device: each parameter
    /// of the element, described by the container that the input or output description names,
    /// with the converters of its types and its range, the changes of the device's container
    /// applied.
    /// </summary>
    public sealed class SelectDynamicElementService
    {
        /// <summary>
        /// Property names under which saved changes keep a parameter's minimum and maximum;
        /// GetLimit matches change entries against them by PropertyName.
        /// </summary>
        private const string MinimumValueProperty = "M0x07";
        private const string MaximumValueProperty = "M0x08";

        private readonly IFindParameterDescriptorService _findDescriptorSectionService;
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly IFindParameterPropertyService _findParameterPropertyService;
        private readonly ITypeConverterProvider _typeConverterProvider;
        private readonly IContainerChangesModelRepository _containerChangesModelRepository;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

        public SelectDynamicElementService(IFindParameterDescriptorService findDescriptorSectionService,
            IContainerTemplateRepository containerTemplateRepository, IFindParameterPropertyService findParameterPropertyService,
            ITypeConverterProvider typeConverterProvider, IContainerChangesModelRepository containerChangesModelRepository,
            IDeviceDescriptionRepository deviceDescriptionRepository, IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            _findDescriptorSectionService = findDescriptorSectionService ?? throw new ArgumentNullException(nameof(findDescriptorSectionService));
            _containerTemplateRepository = containerTemplateRepository ?? throw new ArgumentNullException(nameof(containerTemplateRepository));
            _findParameterPropertyService = findParameterPropertyService ?? throw new ArgumentNullException(nameof(findParameterPropertyService));
            _typeConverterProvider = typeConverterProvider ?? throw new ArgumentNullException(nameof(typeConverterProvider));
            _containerChangesModelRepository = containerChangesModelRepository ?? throw new ArgumentNullException(nameof(containerChangesModelRepository));
            _deviceDescriptionRepository = deviceDescriptionRepository ?? throw new ArgumentNullException(nameof(deviceDescriptionRepository));
            _projectSettingsModelRepository = projectSettingsModelRepository ?? throw new ArgumentNullException(nameof(projectSettingsModelRepository));
        }

        /// <summary>
        /// Throws InvalidOperationException, with a message for the user, when the device does not
        /// describe the element or its container lacks one of its parameters.
        /// </summary>
        public IEnumerable<DynamicPropertyData> Select(IDynamicContainerProperty property, int codePage, ISelectableElement element)
        {
            // A wrong kind of property or element throws without a message, unlike the later
            // failures, which carry text for the user.
            if (property is not IDynamicElementProperties elementProperties || element is not IDynamicElement dynamicElement)
                throw new InvalidOperationException();

            var deviceDescription = _deviceDescriptionRepository.LoadMainDeviceDescription();
            // Any element that is not a BaseInputDynamicElement is looked up among the output
            // descriptions.
            var descriptions = dynamicElement is BaseInputDynamicElement
                ? deviceDescription.InputDescriptions
                : deviceDescription.OutputDescriptions;
            // When several descriptions share the index or carry several extensions, the first
            // InputOutputDescription found wins. If there is none, the element's title goes into
            // the message.
            var inputOutputDescription = descriptions.Where(item => item.VariableIndex == dynamicElement.Index)
                                             .SelectMany(item => item.Extensions.OfType<InputOutputDescription>())
                                             .FirstOrDefault()
                                         ?? throw new InvalidOperationException(string.Format(Resources.ContainerDescriptionNotFound, dynamicElement.Title));

            // The project is expected to hold exactly one DeviceModel. Its id keys the saved
            // container changes and is passed into every row.
            var deviceInstanceUId = _projectSettingsModelRepository.GetOnlyOneModel<DeviceModel>().UniqueId;
            var container = _containerTemplateRepository.LoadContainerByName(inputOutputDescription.ContainerName, _deviceDescriptionRepository);
            // The tree is flattened with all children and kept as a list, so every parameter
            // lookup searches all levels without walking the tree again.
            var descriptors = container.GetDescriptorsSections().GetItemWithChildren().ToList();
            var strings = container.GetStringsByCurrentCulture();
            // A container with no saved changes gives null here. That becomes an empty list, so
            // limits fall back to the descriptor and then to the type.
            var changes = _containerChangesModelRepository.LoadByContainerName(inputOutputDescription.ContainerName, deviceInstanceUId)?.GetValues().ToList()
                          ?? new List<DescriptionNodeValue>();

            // The final ToList makes the lookups, and any exception they throw, happen inside
            // Select rather than later when the grid enumerates the rows.
            return elementProperties.GetParameterModels().Select(model =>
            {
                var descriptor = _findDescriptorSectionService.FindByParameterId(model.ParameterId.ToString(), descriptors)
                                 ?? throw new InvalidOperationException(string.Format(Resources.ContainerParameterNotFound, model.ParameterId, container.Name));
                var propertySection = _findParameterPropertyService.FindByDescriptorSection(descriptor, container)
                                      ?? throw new InvalidOperationException(string.Format(Resources.PropertySectionNotFoundByParameterId, model.ParameterId));
                // Both converters below come from this type: one for its display type, one for its
                // value type.
                var parameterType = ParameterType.FromPropertySection(propertySection);
                var displayTypeConverter = _typeConverterProvider.GetByParameterDataType(parameterType.DisplayType, descriptor, parameterType, strings, codePage);
                var valueTypeConverter = _typeConverterProvider.GetByParameterDataType(parameterType.ValueType, descriptor, parameterType, strings, codePage);
                // Only this parameter's changes are passed to GetLimit, in saved order.
                var parameterChanges = changes.Where(item => item.ParameterId == model.ParameterId).ToList();

                return new DynamicPropertyData(
                    model,
                    descriptor.GetCurrentCultureDisplayName()?.Trim('"') ?? model.Name,
                    dynamicElement.Title,
                    model.Name,
                    false,
                    displayTypeConverter,
                    valueTypeConverter,
                    inputOutputDescription.ContainerName,
                    parameterType,
                    GetLimit(parameterChanges, MinimumValueProperty, descriptor.GetMinimumValue(), parameterType.MinValue, displayTypeConverter),
                    GetLimit(parameterChanges, MaximumValueProperty, descriptor.GetMaximumValue(), parameterType.MaxValue, displayTypeConverter),
                    deviceInstanceUId,
                    inputOutputDescription);
            }).ToList();
        }

        /// <summary>
        /// A limit changed for the device comes first, then the one the container describes, then
        /// the limit of the parameter's type; the first two are read by the display converter, so
        /// that the value entered compares with them.
        /// </summary>
        private static object GetLimit(IEnumerable<DescriptionNodeValue> changes, string propertyName, string described, object typeLimit, TypeConverter displayTypeConverter)
        {
            // The last matching change wins. Example: changes of the minimum to "5" and then "10"
            // give "10". With no change, the descriptor's text is used.
            var text = changes.LastOrDefault(item => item.PropertyName == propertyName)?.Value ?? described;
            // Only the type's own limit is returned unconverted; text from a change or a
            // descriptor always goes through the display converter.
            return text == null ? typeLimit : displayTypeConverter.ConvertFrom(text);
        }
    }
}

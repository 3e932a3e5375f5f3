/*
 * Works out the pin type of a device input or output, or of one on an extension module. Both
 * public methods take the first InputOutputDescription extension and ask
 * GetContainerInOutParameterDescriptionsService for its container parameters. They keep the first
 * ContainerInputOutputParameterDescription and pass it to GetPinType. GetPinType starts from the
 * parameter's default value, takes the value stored in the main device instance's container
 * changes instead when there is one, and maps the value through the description's parameter map. A
 * missing extension, parameter or map entry falls back to the pin type already held by the
 * InOutDescription.
 */
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Тип вывода входа или выхода, который задает параметр режима его контейнера: значение
/// параметра (измененное пользователем для прибора или по умолчанию) ищется в карте параметра.
/// Вход без параметра режима берет тип из описания.
/// </summary>
public sealed class DetermineInputOutputPinTypeService : IDetermineInputOutputPinTypeService
{
    private readonly GetContainerInOutParameterDescriptionsService _parameterDescriptionsService;
    private readonly ILinkerEntriesRepository _linkerEntriesRepository;
    private readonly IFindNodeIndexService _findNodeIndexService;
    private readonly IFindNodeValueService _findNodeValueService;
    private readonly IContainerChangesModelRepository _containerChangesModelRepository;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

    public DetermineInputOutputPinTypeService(IContainerTemplateRepository containerTemplateRepository,
        ILinkerEntriesRepository linkerEntriesRepository, IFindParameterDescriptorService findParameterDescriptorService,
        IFindNodeIndexService findNodeIndexService, IFindNodeValueService findNodeValueService,
        IDeviceDescriptionRepository deviceDescriptionRepository, IContainerChangesModelRepository containerChangesModelRepository,
        IProjectSettingsModelRepository projectSettingsModelRepository)
    {
        // The descriptions service is built here from three of the injected dependencies rather
        // than injected itself; the other dependencies are stored without null checks.
        _parameterDescriptionsService = new GetContainerInOutParameterDescriptionsService(containerTemplateRepository, findParameterDescriptorService, deviceDescriptionRepository);
        _linkerEntriesRepository = linkerEntriesRepository;
        _findNodeIndexService = findNodeIndexService;
        _findNodeValueService = findNodeValueService;
        _containerChangesModelRepository = containerChangesModelRepository;
        _projectSettingsModelRepository = projectSettingsModelRepository;
    }

    public VariableType DetermineByInOutDescription(InOutDescription inOutDescription)
    {
        // Only the first InputOutputDescription extension counts; an InOutDescription with none
        // keeps its own pin type and no container is consulted.
        var description = inOutDescription.Extensions.OfType<InputOutputDescription>().FirstOrDefault();
        if (description == null)
            return inOutDescription.PinType;
        // The device lookup also needs the node index, node value and linker entry services.
        // OfType skips any other kind of description in the result, and only the first matching
        // parameter is used.
        var parameter = _parameterDescriptionsService
            .GetByDeviceInputOutputDescription(description, _findNodeIndexService, _findNodeValueService, _linkerEntriesRepository)
            .OfType<ContainerInputOutputParameterDescription>()
            .FirstOrDefault();
        return GetPinType(inOutDescription, description, parameter);
    }

    public VariableType DetermineByExtensionModuleInOutDescription(InOutDescription inOutDescription)
    {
        var description = inOutDescription.Extensions.OfType<InputOutputDescription>().FirstOrDefault();
        if (description == null)
            return inOutDescription.PinType;
        // Extension module descriptions are looked up from the description alone, without the node
        // and linker services the device lookup takes.
        var parameter = _parameterDescriptionsService
            .GetByExtensionModuleInputOutputDescription(description)
            .OfType<ContainerInputOutputParameterDescription>()
            .FirstOrDefault();
        return GetPinType(inOutDescription, description, parameter);
    }

    private VariableType GetPinType(InOutDescription inOutDescription, InputOutputDescription description, ContainerInputOutputParameterDescription parameter)
    {
        if (parameter == null)
            return inOutDescription.PinType;

        // The default value stands when the project has no main device instance or no stored
        // change for this parameter.
        var value = parameter.DefaultValue;
        var mainDevice = _projectSettingsModelRepository.GetMainDeviceInstance();
        if (mainDevice != null)
        {
            // Changes are loaded by the description's container name and the main device's id and
            // matched on ParameterId equal to the parameter's UniqueId. A null model stops the
            // chain through ?. and yields null.
            var changed = _containerChangesModelRepository.LoadByContainerName(description.ContainerName, mainDevice.UniqueId)?
                .GetValues()
                .FirstOrDefault(item => item.ParameterId == parameter.UniqueId);
            // For example, a default of 0 with a stored change of 1 gives 1; a missing change, or
            // one with a null Value, keeps 0.
            value = changed?.Value ?? value;
        }

        // A value that the parameter map has no type for gives null, and the pin type from the
        // InOutDescription is used instead.
        return description.ParameterMap.GetTypeByModeValue(value) ?? inOutDescription.PinType;
    }
}

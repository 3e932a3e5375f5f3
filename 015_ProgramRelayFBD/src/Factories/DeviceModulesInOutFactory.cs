/*
 * Adds the inputs and outputs of an expansion module to a drawing document.
 * AddInputsOutputsToDocument first picks a module host and a pin-type service. When the main
 * device's family is a ContainersVer2System, both are built over repositories that read that
 * family's containers, links and project settings. Otherwise, simpler versions are used that take
 * only the module description or nothing at all. The chosen pair then goes, with a
 * DynamicInOutProxy, into AddInputsOutputsToDocumentService, which adds the ports from the module
 * description and module info. The constructor only stores its arguments, and it hands the module
 * description to the base class, where it is read back as _description.
 */
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Proxies;
using InputOutputModuleHost = ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.InputOutputModuleHost;
using DeviceDescriptionRepository = ProgramRelayFBD.InfrastructureLayer.ContainersVer2.DeviceDescriptionRepository;
using LinkerDescriptionItemRepository = ProgramRelayFBD.InfrastructureLayer.ContainersVer2.LinkerDescriptionItemRepository;
using LinkerDescriptionItemRepositorySettings = ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.LinkerDescriptionItemRepositorySettings;
using LinkerEntriesRepository = ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.LinkerEntriesRepository;

namespace ProgramRelayFBD.Factories;


/// <summary>
/// Входы и выходы модуля расширения в схеме проекта: их тип выводов берется из контейнеров
/// семейства прибора, а заголовки получают номер слота модуля.
/// </summary>
internal sealed class DeviceModulesInOutFactory : InputOutputBaseDeviceFactory
{
    /// <summary>
    /// Passed unchanged to the service at the last step, together with the module description.
    /// </summary>
    private readonly IDeviceModuleModelInfo _moduleInfo;
    private readonly IContainerTemplateRepository _containerTemplateRepository;
    private readonly IDescriptionItemRepository _descriptionItemRepository;
    /// <summary>
    /// Description of the main device, not the module. Its DeviceFamily decides which branch is
    /// taken, and it is the source for the device description repository.
    /// </summary>
    private readonly DeviceDescription _mainDeviceDescription;
    /// <summary>
    /// Used only in the containers branch, where it feeds the device description repository, the
    /// container changes repository and the pin-type service.
    /// </summary>
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

    /// <summary>
    /// Nothing is checked here. A null main description fails only later, when
    /// AddInputsOutputsToDocument reads its family.
    /// </summary>
    public DeviceModulesInOutFactory(
        DeviceDescription moduleDescription,
        IDeviceModuleModelInfo moduleInfo,
        IContainerTemplateRepository containerTemplateRepository,
        IDescriptionItemRepository descriptionItemRepository,
        DeviceDescription mainDeviceDescription,
        IProjectSettingsModelRepository projectSettingsModelRepository
        ) : base(moduleDescription)
    {
        _moduleInfo = moduleInfo;
        _containerTemplateRepository = containerTemplateRepository;
        _descriptionItemRepository = descriptionItemRepository;
        _mainDeviceDescription = mainDeviceDescription;
        _projectSettingsModelRepository = projectSettingsModelRepository;
    }

    protected override void AddInputsOutputsToDocument(NDrawingDocument document)
    {
        // Both locals are assigned on each branch, so exactly one matching pair of implementations
        // reaches the service below.
        IModuleHost messagingService;
        IDetermineInputOutputPinTypeService determineInputOutputPinTypeService;
        // The containers and links belong to the family of the main device, so they are read
        // through its description.
        if (_mainDeviceDescription.DeviceFamily is ContainersVer2System family)
        {
            var deviceDescriptionRepository = new DeviceDescriptionRepository(
                _mainDeviceDescription,
                _projectSettingsModelRepository);
            // The settings object is default-constructed and wrapped with Options.Create, so the
            // linker repository always runs with default settings here.
            var linkerDescriptionItemRepository = new LinkerDescriptionItemRepository(
                _descriptionItemRepository,
                family,
                Microsoft.Extensions.Options.Options.Create<LinkerDescriptionItemRepositorySettings>(new LinkerDescriptionItemRepositorySettings()));
            // Link descriptions are loaded once, eagerly. The same entries repository is shared by
            // the module host and the pin-type service, so both work from one set of links.
            var linkerEntriesRepository = new LinkerEntriesRepository(
                linkerDescriptionItemRepository.LoadLinkDescriptionItems());
            messagingService = new InputOutputParameterModuleHost(
                _description,
                _containerTemplateRepository,
                linkerEntriesRepository,
                deviceDescriptionRepository);
            // In this branch, pin types are resolved from container templates, links, the device
            // description and the project's recorded container changes.
            determineInputOutputPinTypeService = new ApplicationLayer.ContainersVer2.DetermineInputOutputPinTypeService(
                _containerTemplateRepository,
                linkerEntriesRepository,
                new Jalmenex.DeviceContainersVer2.FindDescriptorSectionService(),
                new DomainLayer.ContainersVer2.Services.FindNodeIndexService(),
                new DomainLayer.ContainersVer2.Services.FindNodeValueService(),
                deviceDescriptionRepository,
                new InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings.ContainerChangesModelRepository(_projectSettingsModelRepository),
                _projectSettingsModelRepository);
        }
        else
        {
            // Without a containers family, the host is built from the module description alone and
            // the pin-type service takes no dependencies.
            messagingService = new InputOutputModuleHost(_description);
            determineInputOutputPinTypeService = new ApplicationLayer.Services.DetermineInputOutputPinTypeService();
        }

        // Because of the using declaration, the proxy is disposed when the method returns, after
        // the service has finished adding the inputs and outputs.
        using var proxy = new DynamicInOutProxy();
        new AddInputsOutputsToDocumentService(proxy, determineInputOutputPinTypeService, messagingService)
            .AddByExtensionModuleDescription(_description, document, _moduleInfo);
    }
}

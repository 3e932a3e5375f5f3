/*
 * Puts a device's inputs and outputs onto a diagram document, as this factory's step in building a
 * device. It sizes the document to its first view. It then picks a module host and a pin-type
 * service according to the device family and hands both, with a disposable proxy, to
 * AddInputsOutputsToDocumentService, which adds the pins from the device description. For a
 * ContainersVer2System family, the host and the service share one set of repositories built from
 * the description and the project settings. Any other family gets the serialization host and the
 * parameterless pin-type service.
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

internal sealed class DynamicInputOutputFactory : InputOutputBaseDeviceFactory
{
    /// <summary>
    /// The three repositories are read only when the device family is ContainersVer2System.
    /// </summary>
    private readonly IContainerTemplateRepository _containerTemplateRepository;
    private readonly IDescriptionItemRepository _descriptionItemRepository;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

    public DynamicInputOutputFactory(
        DeviceDescription deviceDescription,
        IContainerTemplateRepository containerTemplateRepository,
        IDescriptionItemRepository descriptionItemRepository,
        IProjectSettingsModelRepository projectSettingsModelRepository
        ) : base(deviceDescription)
    {
        _containerTemplateRepository = containerTemplateRepository;
        _descriptionItemRepository = descriptionItemRepository;
        _projectSettingsModelRepository = projectSettingsModelRepository;
    }

    protected override void AddInputsOutputsToDocument(NDrawingDocument document)
    {
        // A document with no views has nowhere to place pins, so it is rejected before the first
        // view is indexed.
        if (document.Views.Length < 1)
        {
            throw new InvalidOperationException(Resources.String674);
        }
        // Only the first view is used, and a view of any other type makes this cast throw
        // InvalidCastException.
        var drawingView = (DrawingView)document.Views[0];
        FitDocumentBoundsToView(document, drawingView);
        IModuleHost messagingService;
        IDetermineInputOutputPinTypeService determineInputOutputPinTypeService;
        if (_description.DeviceFamily is ContainersVer2System)
        {
            var deviceDescriptionRepository = new DeviceDescriptionRepository(
                _description,
                _projectSettingsModelRepository);
            // The linker settings are a fresh default object wrapped in IOptions, so no configured
            // values reach this repository.
            var linkerDescriptionItemRepository = new LinkerDescriptionItemRepository(
                _descriptionItemRepository,
                (ContainersVer2System) _description.DeviceFamily,
                Microsoft.Extensions.Options.Options.Create<LinkerDescriptionItemRepositorySettings>(new LinkerDescriptionItemRepositorySettings()));
            // Link description items are loaded once here. The resulting entries repository is
            // shared by the host and the pin-type service, so both read the same links.
            var linkerEntriesRepository = new LinkerEntriesRepository(
                linkerDescriptionItemRepository.LoadLinkDescriptionItems());
            messagingService = new InputOutputParameterModuleHost(
                _description,
                _containerTemplateRepository,
                linkerEntriesRepository,
                deviceDescriptionRepository);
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
            // Every other family uses the serialization host, built from the description alone,
            // and the pin-type service that needs no repositories.
            messagingService = new InputOutputModuleHost(_description);
            determineInputOutputPinTypeService = new ApplicationLayer.Services.DetermineInputOutputPinTypeService();
        }

        // The proxy is disposed when the method returns, after AddByDeviceDescription has finished
        // with it.
        using var proxy = new DynamicInOutProxy();
        new AddInputsOutputsToDocumentService(proxy, determineInputOutputPinTypeService, messagingService)
            .AddByDeviceDescription(_description, document);
    }
}

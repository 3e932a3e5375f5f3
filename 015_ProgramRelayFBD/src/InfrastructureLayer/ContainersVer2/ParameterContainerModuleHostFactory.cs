/*
 * Builds the host that manages parameter containers for one device description. The factory keeps
 * the main view, variable manager, repositories and Modbus parameter communication for its
 * lifetime. On each CreateParameterContainerHost call it assembles fresh helper services around
 * them: a variable-reference service, a linker description repository tied to the device family, a
 * device description repository, a mode parameter updater and a device password factory. The main
 * view supplies its presenter, project document and device at the moment of the call. All of these
 * go into a new ContainerParametersHost.
 */
using Microsoft.Extensions.Options;

using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;

using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.PresentationLayer;
using IModbusTransport = Jalmenex.ExternalInterfaces.Interfaces.IModbusTransport;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    internal class ParameterContainerModuleHostFactory : IParameterContainerHostFactory
    {
        private readonly IFormView _mainView;
        private readonly IVariableManager _variableManager;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly IDescriptionItemRepository _descriptionItemRepository;
        private readonly IDevicesPasswordRepository _devicesPasswordRepo;
        private readonly IModbusParameterCommunication _modbusParameterCommunication;

        public ParameterContainerModuleHostFactory(IFormView mainView, IVariableManager variableManager,
            IProjectSettingsModelRepository projectSettingsModelRepo,
            IContainerTemplateRepository containerTemplateRepository,
            IDescriptionItemRepository descriptionItemRepository,
            IDevicesPasswordRepository devicesPasswordRepo, 
            IModbusParameterCommunication modbusParameterCommunication)
        {
            // Arguments are stored as given, without null checks, so a null dependency shows up
            // only when it is first dereferenced during host creation or later use.
            _mainView = mainView;
            _variableManager = variableManager;
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _containerTemplateRepository = containerTemplateRepository;
            _descriptionItemRepository = descriptionItemRepository;
            _devicesPasswordRepo = devicesPasswordRepo;
            _modbusParameterCommunication = modbusParameterCommunication;
        }

        public IParametersContainerModuleHost
            CreateParameterContainerHost(DeviceDescription description, IGenerateContainerNameService containerNameGenerator, IGenerateContainerParameterPathService containerParameterPathGenerator,
                ISelectVariableFromContainersService selectVariableFromContainersService)
        {
            // Built from the caller-supplied name and parameter-path services, the shared variable
            // manager and a new FindVariableReferenceService.
            var variableReferenceFromContainerService = 
                new VariableReferenceFromContainerService(containerNameGenerator, containerParameterPathGenerator, 
                    _variableManager, new FindVariableReferenceService());
            // The as cast yields null when the device family is not a ContainersVer2System, and
            // the repository receives that null unchanged. Its settings are default-constructed
            // and wrapped with Options.Create, so no configuration binding is involved.
            var linkerDescriptionItemRepository = new LinkerDescriptionItemRepository(_descriptionItemRepository,
                description.DeviceFamily as ContainersVer2System,
                Options.Create(new LinkerDescriptionItemRepositorySettings()));
            // Combines project settings with the device description currently held by the
            // presenter, not with the description argument passed to this method.
            var deviceDescriptionRepository = new DeviceDescriptionRepository(_mainView.Presenter.GetDeviceDescription(), _projectSettingsModelRepo);
            var updateModeParameterValueService =
                new UpdateModeParameterValueService(_mainView.GetProjectDocument(),
                    _projectSettingsModelRepo, deviceDescriptionRepository);
            // The password factory and the final host both read the view's current device, so they
            // refer to the same device object at the time of the call.
            var devicePasswordFactory = new DevicePasswordFactory(_mainView.Device, _mainView.Presenter);
            // The presenter, variable manager and project settings repository passed here are the
            // same instances already given to the helper services above, so the host and its
            // helpers work on shared state.
            return new ContainerParametersHost(_mainView.Presenter, description, _variableManager,
                variableReferenceFromContainerService, selectVariableFromContainersService, updateModeParameterValueService, 
                _projectSettingsModelRepo, linkerDescriptionItemRepository, _containerTemplateRepository, _modbusParameterCommunication, _mainView.Device, _devicesPasswordRepo, devicePasswordFactory);
        }
    }
}

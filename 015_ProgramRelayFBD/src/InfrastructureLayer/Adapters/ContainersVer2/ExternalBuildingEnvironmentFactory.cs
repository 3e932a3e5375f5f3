/*
 * Creates a building environment on each call. The repositories and serializer stored by the
 * constructor are shared by every environment it makes. Create reads the device description from
 * the main view's presenter at call time and wraps it with the settings repository. It then builds
 * a container instance generator over that description, with a rollback service and a container
 * changes repository. These, a new link node update service and both arguments go into an
 * ExternalBuildingEnvironment, so environments made at different times can see different device
 * descriptions.
 */
using System;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    /// <summary>
    /// Builds the environment that compiles the program of a device of the second container
    /// version and writes it with the given write service, for the device of the project as it is
    /// at that moment.
    /// </summary>
    public sealed class ExternalBuildingEnvironmentFactory
    {
        private readonly IFormView _mainView;
        private readonly IMappingParameterRepository _mappingParameterRepository;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IDescriptionItemRepository _descriptionItemRepository;
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly IVariableUniqueIdModificatorRepository _variableUniqueIdModificatorRepository;
        private readonly Jalmenex.DeviceContainersVer2.Services.IDescriptionItemSerializer _descriptionItemSerializer;

        /// <summary>
        /// The program builder runs inside the write service of each write, so the factory does
        /// not keep it.
        /// </summary>
        public ExternalBuildingEnvironmentFactory(IFormView mainView,
            IMappingParameterRepository mappingParameterRepository,
            IProjectSettingsModelRepository projectSettingsModelRepo,
            IDescriptionItemRepository descriptionItemRepository,
            IContainerTemplateRepository containerTemplateRepository,
            IRunProgramBuilderFile runProgramBuilderFile,
            IVariableUniqueIdModificatorRepository variableUniqueIdModificatorRepository,
            Jalmenex.DeviceContainersVer2.Services.IDescriptionItemSerializer descriptionItemSerializer)
        {
            // Only the main view is checked for null, since every Create reads the device
            // description through it.
            _mainView = mainView ?? throw new ArgumentNullException(nameof(mainView));
            _mappingParameterRepository = mappingParameterRepository;
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _descriptionItemRepository = descriptionItemRepository;
            _containerTemplateRepository = containerTemplateRepository;
            _variableUniqueIdModificatorRepository = variableUniqueIdModificatorRepository;
            _descriptionItemSerializer = descriptionItemSerializer;
        }

        public IBuildEnvironment Create(IWriteCurrentProgramService writeCurrentProgram, IAdditionalFileRecordRepository additionalFileRecordRepository)
        {
            // The description is read anew on every Create and not cached, so a device changed in
            // the project after construction is the one used.
            var deviceDescriptionRepository = new DeviceDescriptionRepository(_mainView.Presenter.GetDeviceDescription(), _projectSettingsModelRepo);
            // The rollback service and the changes repository are new for each environment. The
            // generator and the environment share this one device description repository instance.
            var generateContainerInstances = new GenerateContainerInstancesService(_descriptionItemRepository, _projectSettingsModelRepo,
                new RollBackContainerChangesService(_descriptionItemRepository), new ContainerChangesModelRepository(_projectSettingsModelRepo),
                deviceDescriptionRepository);

            // The write service and the additional file record repository come from the caller for
            // each write; everything else here is shared or built per call.
            return new ExternalBuildingEnvironment(writeCurrentProgram, _mainView, generateContainerInstances, _mappingParameterRepository,
                additionalFileRecordRepository, new UpdateLinkNodesService(), _projectSettingsModelRepo, deviceDescriptionRepository,
                _containerTemplateRepository, _variableUniqueIdModificatorRepository, _descriptionItemSerializer);
        }
    }
}

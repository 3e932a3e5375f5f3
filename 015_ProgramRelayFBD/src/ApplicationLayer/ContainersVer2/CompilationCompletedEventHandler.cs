/*
 * Handles the event raised when compilation completes and turns its program and variables into
 * generated device files. It first rejects the variable set if any variable is virtual or is
 * referenced from both visualization and a slave device. Then it builds the master Modbus
 * container from status, poll and remote network variables and writes its dat file. Next it
 * updates the UGM container and generates its file, builds the program through the compiler files
 * service, and finally writes the logic container data to a .dat file named after the logic
 * container. One UniqueIdManager and one master container node repository are shared across these
 * steps, so their order matters. While the steps run, a handler records visualization resource
 * files created during the build in the additional files repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// Each event is handled with fresh per-call services built in Handle. Only the
    /// constructor-built helpers and the injected repositories are kept between events.
    /// </summary>
    internal sealed class CompilationCompletedEventHandler:
        DomainTemplates.IDomainEventAsyncHandler<DomainLayer.ContainersVer2.Events.CompilationCompletedEvent>
    {
        private readonly IBuildCompilerFilesService _buildCompilerFilesService;
        private readonly IAdditionalFileRecordRepository _additionalProgramFilesRepository;
        private readonly IWriteToFileService _writeDataToFileService;
        private readonly Master.IDetermineBusyInputAndOutputAreasOfMasterContainer _determineBusyInputAndOutputAreas;
        private readonly Master.GenerateMasterDatFile _generateMasterDatFile;
        private readonly DomainLayer.ContainersVer2.Master.IRemoteSlaveDeviceRepository _deviceModelRepository;

        private readonly Jalmenex.Compiling.ICompiler _compiler;

        private readonly DomainLayer.ContainersVer2.IMappingParameterRepository _mappingParameterRepository;
        private readonly Master.GenerateUgmDatFile _generateUgmDatFile;
        private readonly DomainLayer.ContainersVer2.IDeviceDescriptionRepository _deviceDescriptionRepository;
        private readonly DomainLayer.ContainersVer2.IContainerRepository _containerRepository;

        private readonly DomainTemplates.ISpecification<BaseVariableInfo> _notRetainStandartVariableSpecification;

        /// <summary>
        /// Satisfied only when a variable has both a reference from visualization and a reference
        /// from a slave device. The And combination means either kind of reference on its own
        /// passes.
        /// </summary>
        private readonly DomainTemplates.ISpecification<BaseVariableInfo> _variableWithIncompatibleReferencesSpecification;

        private readonly DomainLayer.ContainersVer2.IVariableUniqueIdModificatorRepository _variableUniqueIdModificatorRepository;



        public CompilationCompletedEventHandler(
            IBuildCompilerFilesService buildCompilerFilesService,
            IAdditionalFileRecordRepository additionalProgramFilesRepository,
            IWriteToFileService writeDataToFileService,
            DomainLayer.ContainersVer2.Master.IRemoteSlaveDeviceRepository deviceModelRepository,
            Jalmenex.Compiling.ICompiler compiler,
            DomainLayer.ContainersVer2.IMappingParameterRepository mappingParameterRepository,
            DomainLayer.ContainersVer2.IDeviceDescriptionRepository deviceDescriptionRepository,
            DomainLayer.ContainersVer2.IContainerRepository containerRepository,
            DomainLayer.ContainersVer2.IVariableUniqueIdModificatorRepository variableUniqueIdModificatorRepository)
        {
            _buildCompilerFilesService = buildCompilerFilesService ?? throw new ArgumentNullException(nameof(buildCompilerFilesService));
            _additionalProgramFilesRepository = additionalProgramFilesRepository ?? throw new ArgumentNullException(nameof(additionalProgramFilesRepository));
            _writeDataToFileService = writeDataToFileService;
            _deviceModelRepository = deviceModelRepository;
            _compiler = compiler ?? throw new ArgumentNullException(nameof(compiler));
            _mappingParameterRepository = mappingParameterRepository ?? throw new ArgumentNullException(nameof(mappingParameterRepository));
            _deviceDescriptionRepository = deviceDescriptionRepository;
            _containerRepository = containerRepository;
            _variableUniqueIdModificatorRepository = variableUniqueIdModificatorRepository ?? throw new ArgumentNullException(nameof(variableUniqueIdModificatorRepository));

            // The master and UGM file generators are given the same write service that Handle
            // later uses for the logic container file.
            _determineBusyInputAndOutputAreas = new Master.DetermineBusyInputAndOutputAreasOfMasterContainer();
            _generateMasterDatFile = new Master.GenerateMasterDatFile(_writeDataToFileService);
            _generateUgmDatFile = new Master.GenerateUgmDatFile(deviceModelRepository, _writeDataToFileService, containerRepository, deviceDescriptionRepository);

            _notRetainStandartVariableSpecification = new DomainTemplates.Specifications.OrSpecification<BaseVariableInfo>(
                new DomainTemplates.Specifications.NotSpecification<BaseVariableInfo>(new DomainLayer.VariableDescriptors.Specifications.VariableOfTypeSpecification<StandardVariableInfo>()),
                DomainLayer.VariableDescriptors.Specifications.NotRetainVariableSpecification.Instance);

            // Built once here and reused by CheckVariablesForReferenceConflicts for every event.
            _variableWithIncompatibleReferencesSpecification = new DomainTemplates.Specifications.AndSpecification<BaseVariableInfo>(
                new DomainLayer.VariableDescriptors.VariableReferences.Specifications.VariableWithReferenceOfTypeSpecification<DomainLayer.ContainersVer2.References.VariableReferenceFromVisualization>(),
                new DomainLayer.VariableDescriptors.VariableReferences.Specifications.VariableWithReferenceOfTypeSpecification<DomainLayer.ContainersVer2.References.Master.VariableReferenceFromSlaveDevice>());
        }

        public async System.Threading.Tasks.Task Handle(
            DomainLayer.ContainersVer2.Events.CompilationCompletedEvent ev)
        {
            // Both checks run before anything is built or written, so a rejected variable set
            // leaves no partial output. The reference conflict check comes first, so a variable
            // that is both virtual and conflicting reports the conflict exception.
            this.CheckVariablesForReferenceConflicts(ev.Variables);
            this.CheckVariableForVirtual(ev.Variables);

            // The same index service instance is given to the program builder and to the
            // LinkLogicContainerService inside it.
            var linkerIndexService = new DomainLayer.ContainersVer2.Services.FindNodeIndexService();

            var parameterService = new FindParameterPropertyService(new Jalmenex.DeviceContainersVer2.FindPropertySectionService());
            // This one manager is shared by the master Modbus build, the consistency service and
            // the program builder, so the order of the build steps below decides which ids each
            // step receives.
            var uniqueIdManager = new Jalmenex.ProgrammableRelay.UniqueIdManager(ContainersProgramBuilder.MaxUniqueParameterId, _variableUniqueIdModificatorRepository.GetAllModificators())
            {
                MinId = ContainersProgramBuilder.MinUniqueParameterId,
            };

            // Created before the master build but used only by BuildProgram, which comes after the
            // master build has drawn ids from the same manager.
            var consistencyService = CreateConsistencyService(_containerRepository, uniqueIdManager);

            var sectionService = new Jalmenex.DeviceContainersVer2.FindDescriptorSectionService();
            // Wraps the event's program. BuildMasterModbus fills it with nodes, and the program
            // builder below reads the same instance afterwards.
            var masterContainerNodeRepo = new InfrastructureLayer.Adapters.ContainersVer2.Master.MasterContainerNodeRepository(ev.Program);
            // Both the master build and the program builder read variables from this one
            // repository over the event's variables.
            var variableInfoRepo = new InfrastructureLayer.Adapters.ContainersVer2.VariableInfoRepository(
                new DomainLayer.VariableInfoRepository(ev.Variables));

            var programBuilder = new ContainersProgramBuilder(ev.LinkerDescriptionItemRepository, linkerIndexService,
                            ev.FindContainerParameterLocation, _containerRepository,
                            new UpdateNodeThatDescribeVariableService(_containerRepository, sectionService),
                            new LinkLogicContainerService(linkerIndexService, _containerRepository), uniqueIdManager,
                            masterContainerNodeRepo,
                            _mappingParameterRepository,
                            variableInfoRepo,
                            new InfrastructureLayer.Adapters.ContainersVer2.StringIndexRepository(),
                            new DomainLayer.ContainersVer2.Services.FindNodeValueService(),
                            _deviceDescriptionRepository,
                            _variableUniqueIdModificatorRepository);

            // Built from the injected repositories and applied only after the master Modbus build
            // has finished.
            var updateUgmContainer = new Master.UpdateUgmContainerService(_deviceModelRepository, _containerRepository, sectionService,
                _deviceDescriptionRepository);



            // The handler registration lives only for this block, so resource records created
            // during any build step, including the final write, reach the additional files
            // repository. Events raised after the block ends are not routed here.
            using (var registered = DomainTemplates.DomainEvents.RegisterHandler<Jalmenex.ExternalInterfaces.InternalVisualization.Messages.Events.VisualizationResourceRecordCreatedEvent>(new FilesAddedOnCompilationHandler(_additionalProgramFilesRepository).Handle))
            {
                var buildMasterService = new Master.BuildMasterModbusContainerService(_containerRepository,
                    parameterService, new DomainLayer.ContainersVer2.Factories.ParameterDescriptorFactory(), uniqueIdManager);

                // The remote network variables are materialized into a list once before grouping.
                await BuildMasterModbus(_deviceModelRepository.GetAll(), variableInfoRepo.GetRemoteNetworkVariables().ToList(),
                        ev.Program, buildMasterService, _containerRepository, masterContainerNodeRepo,
                        variableInfoRepo, uniqueIdManager, parameterService)
                    .WithAggregatedExceptions();



                // Runs before Generate; the UGM generator was constructed with the same container,
                // device and description repositories that this update works on.
                updateUgmContainer.Update();
                await _generateUgmDatFile.Generate().WithAggregatedExceptions();

                // Receives the container repository after both the master and UGM steps have
                // finished with it, together with the shared id manager through the program
                // builder and consistency service.
                await _buildCompilerFilesService.BuildProgram(ev.BuilderFacade, ev.Program, _compiler, _containerRepository,
                          programBuilder, consistencyService, new InfrastructureLayer.Adapters.ContainersVer2.ParameterDescriptorRepository())
                    .WithAggregatedExceptions();

                // No logic container in the repository stops the handler here, before the final
                // write.
                var logicContainerDescriptor = _containerRepository.LoadLogicContainer()
                    ?? throw new InvalidOperationException();

                // The output path is the logic folder plus the container name and ".dat"; a
                // container named "Main" gives "Main.dat" in JalmenexLogicBinDevicePath.
                await _writeDataToFileService
                    .WriteAsync(ev.LogicContainerData, System.IO.Path.Combine
                        (JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, logicContainerDescriptor.Name + ".dat"))
                    .WithAggregatedExceptions();
            }
        }
        /// <summary>
        /// Adds master container nodes for status, poll and remote variables, builds node catalogs
        /// per slave device, fills the master container from nodes and catalogs, and returns the
        /// master dat file task for the caller to await.
        /// </summary>
        private Task BuildMasterModbus(IEnumerable<DomainLayer.ContainersVer2.Master.RemoteSlaveDeviceModel> slaveDevices,
            IList<Helper.RemoteNetworkVariableInfo> remoteVariables, Jalmenex.ProgrammableRelay.ProgramCode program,
            Master.BuildMasterModbusContainerService buildMasterService,
            DomainLayer.ContainersVer2.IContainerRepository containerRepo,
            DomainLayer.ContainersVer2.Master.IMasterContainerNodeRepository masterContainerNodeRepo,
            DomainLayer.ContainersVer2.IVariableInfoRepository variableInfoRepo,
            Jalmenex.ProgrammableRelay.UniqueIdManager uniqueIdManager,
            DomainLayer.ContainersVer2.Services.IFindParameterPropertyService findParameterPropertyService)
        {
            // One allocator instance is shared by the node adding service and the device node
            // builder, so both allocate input and output addresses from it.
            var inputOutputAddressAllocator = new Master.MasterContainerInputOutputAddressAllocator(_determineBusyInputAndOutputAreas, containerRepo, _deviceDescriptionRepository);

            var writeToVariableByModbusSpecification = new DomainLayer.ContainersVer2.Specifications.WriteToVariableByModbusSpecification();
            var readFromVariableByModbusSpecification = new DomainLayer.ContainersVer2.Specifications.ReadFromVariableByModbusSpecification();
            var addMasterContainerNode = new Master.AddMasterContainerNodeService(program,
                masterContainerNodeRepo, writeToVariableByModbusSpecification, readFromVariableByModbusSpecification,
                inputOutputAddressAllocator);

            // Exactly one container must match the master Modbus specification. None gives
            // InvalidOperationException here, and more than one makes SingleOrDefault throw.
            var masterContainerDescriptor = containerRepo.LoadContainersBySpecification(DomainLayer.ContainersVer2.Specifications.MasterModbusContainerSpecification.Instance).SingleOrDefault()
                ?? throw new InvalidOperationException();

            // Property node values for the catalogs are managed from the master container's id,
            // and device parameter ids come from the shared id manager.
            var buildNodeCatalogsByDevicesService = new Master.BuildNodeCatalogsByDevicesService(
                new Master.BuildDeviceNodesForMasterContainerService(findParameterPropertyService,
                containerRepo, uniqueIdManager, new Master.CalculateDeviceParameterRegisterService(_deviceDescriptionRepository), inputOutputAddressAllocator),
                DomainLayer.ContainersVer2.UniquePropertyNodeFullValueManager.FromContainerId(masterContainerDescriptor.Id), uniqueIdManager, _deviceDescriptionRepository);

            // The device list is materialized because it is enumerated by two define steps and
            // again by the catalog build.
            var slaveDevicesList = slaveDevices.ToList();
            // Nodes are added in a fixed order: status variables, then poll variables, then remote
            // variables with their command variables.
            DefineVariableNodesByStatusVariables(slaveDevicesList, addMasterContainerNode, variableInfoRepo);
            DefineVariableNodesByPollVariables(slaveDevicesList, addMasterContainerNode, variableInfoRepo);
            DefineVariableNodesByRemoteVariables(remoteVariables, addMasterContainerNode, variableInfoRepo);

            // Materialized once so Build and the dat file generator receive the same catalogs.
            var catalogs = buildNodeCatalogsByDevicesService.Build(slaveDevicesList).ToArray();
            // Reads every node added by the three define steps above.
            buildMasterService.Build(masterContainerNodeRepo.GetAll(), catalogs);

            // Not awaited here; Handle awaits the returned task before it moves on to the UGM
            // step.
            return _generateMasterDatFile.Generate(
                _deviceModelRepository, containerRepo, masterContainerNodeRepo, variableInfoRepo, _deviceDescriptionRepository, catalogs);
        }

        /// <summary>
        /// One lookup per device by its status variable id; devices whose status id finds no
        /// variable are skipped. Devices sharing a status variable are not merged, so that variable
        /// is added once per device.
        /// </summary>
        private static void DefineVariableNodesByStatusVariables(IEnumerable<DomainLayer.ContainersVer2.Master.RemoteSlaveDeviceModel> slaveDevices,
            Master.IAddMasterContainerNodeService addMasterContainerNode, DomainLayer.ContainersVer2.IVariableInfoRepository variableInfoRepository)
        {
            var statusVariables = slaveDevices
                .Select(item => variableInfoRepository.GetByUniqueId(item.StatusVariableUId))
                .Where(item => item != null);

            foreach (var variableInfo in statusVariables)
            {
                addMasterContainerNode.AddByStatusVariable(variableInfo);
            }
        }

        /// <summary>
        /// Grouping by poll variable id adds a shared poll variable only once. Example: three
        /// devices with poll ids A, A and B give two lookups and at most two AddByPollVariable
        /// calls.
        /// </summary>
        private static void DefineVariableNodesByPollVariables(IEnumerable<DomainLayer.ContainersVer2.Master.RemoteSlaveDeviceModel> slaveDevices,
            Master.IAddMasterContainerNodeService addMasterContainerNode, DomainLayer.ContainersVer2.IVariableInfoRepository variableInfoRepository)
        {
            var pollVariables = slaveDevices
                .GroupBy(item => item.PollVariableUId)
                .Select(item => variableInfoRepository.GetByUniqueId(item.Key))
                .Where(item => item != null);

            foreach (var variableInfo in pollVariables)
            {
                addMasterContainerNode.AddByPollVariable(variableInfo);
            }
        }

        /// <summary>
        /// Devices are handled in ascending address order. Within a device, two-register variables
        /// come first, then one-register non-Bit32 variables, then Bit32 variables. Each group is
        /// sorted by read function, write function and register, and Bit32 variables also by bit. A
        /// variable with a register count other than 1 or 2 that is not Bit32 falls in none of the
        /// groups and gets no node.
        /// </summary>
        private static void DefineVariableNodesByRemoteVariables(IList<Helper.RemoteNetworkVariableInfo> remoteVariables,
                    Master.IAddMasterContainerNodeService addMasterContainerNode, DomainLayer.ContainersVer2.IVariableInfoRepository variableInfoRepository)
        {
            foreach (var deviceVariables in remoteVariables.GroupBy(item => item.VariableModel.DeviceModelInfo.Address).OrderBy(group => group.Key))
            {
                var remoteVariables32 = deviceVariables
                    .Where(item => item.VariableModel.GetRegisterCount() == 2)
                .OrderBy(item => item.VariableModel.ReadFunction)
                .ThenBy(item => item.VariableModel.WriteFunction)
                .ThenBy(item => item.VariableModel.Register);

                var remoteVariables16 = deviceVariables
                    .Where(item => item.VariableModel.GetRegisterCount() == 1
                    && item.VariableModel.Type != Jalmenex.ProgrammableRelay.VariableType.Bit32)
                .OrderBy(item => item.VariableModel.ReadFunction)
                .ThenBy(item => item.VariableModel.WriteFunction)
                .ThenBy(item => item.VariableModel.Register);

                var remoteVariablesBit = deviceVariables
                .Where(item => item.VariableModel.Type == Jalmenex.ProgrammableRelay.VariableType.Bit32)
                .OrderBy(item => item.VariableModel.ReadFunction)
                .ThenBy(item => item.VariableModel.WriteFunction)
                .ThenBy(item => item.VariableModel.Register)
                .ThenBy(item => item.VariableModel.Bit);

                var allRemoteVariables = remoteVariables32
                    .Concat(remoteVariables16)
                    .Concat(remoteVariablesBit);

                // Collects the command variables of this device only; the list is recreated for
                // each address group.
                var variables = new List<BaseVariableInfo>();
                foreach (var variable in allRemoteVariables)
                {
                    addMasterContainerNode.AddByRemoteVariable(variable);
                    // Only a RemoteVariableModel carries a command variable id. Any other model,
                    // or a null id, falls back to Guid.Empty before the lookup, and only a lookup
                    // result that is not null is kept.
                    var uid = (variable.VariableModel as DomainLayer.ContainersVer2.Master.RemoteVariableModel)?.VariableAsCommand
                        ?? Guid.Empty;
                    var variableInfo = variableInfoRepository.GetByUniqueId(uid);
                    if (variableInfo != null)
                    {
                        variables.Add(variableInfo);
                    }
                }

                // Command nodes for a device are added after all of its remote variable nodes.
                // Distinct, using the variable type's equality, adds a command variable shared by
                // several remote variables of the device once; across devices it can be added
                // again.
                foreach (var variableInfo in variables.Distinct())
                {
                    addMasterContainerNode.AddByVariableAsCommand(variableInfo);
                }
            }
        }

        /// <summary>
        /// Uses a SetupConsistenceDataService named after the main device family's container
        /// description with Id 51, if there is one. When the family has no such description, or its
        /// ContainerDescriptions is null, an EmptyConsistencyService is returned instead.
        /// </summary>
        private DomainLayer.ContainersVer2.ISetupConsistenceData CreateConsistencyService(
            DomainLayer.ContainersVer2.IContainerRepository containerRepository, Jalmenex.ProgrammableRelay.UniqueIdManager idManager)
        {
            var desc = _deviceDescriptionRepository.LoadMainDeviceFamily().ContainerDescriptions?.FirstOrDefault(c => c.Id == 51);
            if (desc != null)
            {
                return new SetupConsistenceDataService(desc.Name,
                    containerRepository, idManager);
            }
            return new EmptyConsistencyService();
        }

        /// <summary>
        /// Throws CompilerException as soon as any variable is virtual; an empty sequence passes.
        /// </summary>
        private void CheckVariableForVirtual(IEnumerable<BaseVariableInfo> variableInfos)
        {
            var isVirtual = variableInfos.Any(variable => variable.IsVirtual);

            if (isVirtual)
            {
                throw new CompilerException();
            }
        }

        /// <summary>
        /// Throws when any variable is referenced from both visualization and a remote slave
        /// device, as decided by the And specification built in the constructor; an empty sequence
        /// passes.
        /// </summary>
        private void CheckVariablesForReferenceConflicts(IEnumerable<BaseVariableInfo> variableInfos)
        {
            var hasIncompatibleReferences = variableInfos.Any(variable => this._variableWithIncompatibleReferencesSpecification.IsSatisfied(variable));

            if (hasIncompatibleReferences)
            {
                throw new DomainLayer.ContainersVer2.Exceptions.VariableHasReferencesFromVisualizationAndMasterModbusException();
            }
        }
    }
}

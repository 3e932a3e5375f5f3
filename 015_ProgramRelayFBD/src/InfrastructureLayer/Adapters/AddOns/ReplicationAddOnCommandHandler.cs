/*
 * Runs two commands for the add-on: a read-only query that reports the current device's project
 * and firmware settings, and a build that compiles the user program and writes it through the main
 * view's presenter. The build command only starts the work. It registers event handlers and
 * launches the compilation task, then returns success at once. Results and errors arrive later
 * through the event aggregator. The compilation-started handler fills a compiled-network
 * repository that is also given to the ST function and function block handlers. The
 * compilation-completed handler runs the retain, RAM and request-count calculations. All of these
 * handlers are removed when the task ends, whatever its outcome.
 */
using CommandProcessor;
using Nevron.Diagram;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.AddOns;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.AddOns;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.Series200;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.Helper;
using ProgramRelayFbd.Messages.CommandResults;
using ProgramRelayFbd.Messages.Commands;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using static DomainTemplates.DomainEvents;
using WriteCurrentProgramService = ProgramRelayFBD.ApplicationLayer.ContainersVer2.AddOns.WriteCurrentProgramService;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns
{
    /// <summary>
    /// Exported through MEF as an ICommandProcessor under the contract name "ReplicationAddOn", so
    /// it is found by that name rather than by its type alone.
    /// </summary>
    [Export("ReplicationAddOn", typeof(ICommandProcessor))]
    public sealed class ReplicationAddOnCommandHandler : BaseCommandProcessor
    {
        /// <summary>
        /// Only readDevicePacketFile and packagePathProvider are checked for null; the other
        /// dependencies are stored as given. The optional next processor is passed to the base
        /// class.
        /// </summary>
        public ReplicationAddOnCommandHandler(IGetFirmwareService getFirmwareService,
            IEventAggregator eventAggregator,
            IFormView mainView,
            ExternalBuildingEnvironmentFactory externalBuildingEnvironmentFactory,
            IMappingParameterRepository mappingParameterRepository,
            IProjectSettingsModelRepository projectSettingsModelRepository,
            IFunctionRepository stFunctionRepo,
            IFunctionBlockRepository stFunctionBlockRepo,
            IReadDevicePacketFileService readDevicePacketFile,
            ICommandProcessor stCommandProcessor,
            IRunProgramBuilderFile runProgramBuilderFile,
            ISystemFunctionBlockRepository systemFunctionBlockRepo,
            IPackagePathProvider packagePathProvider,
            BaseCommandProcessor next = null) : base(next)
        {
            _getFirmwareService = getFirmwareService;
            _eventAggregator = eventAggregator;
            _mainView = mainView;
            _externalBuildingEnvironmentFactory = externalBuildingEnvironmentFactory;
            _mappingParameterRepository = mappingParameterRepository;
            _projectSettingsModelRepository = projectSettingsModelRepository;
            _stFunctionRepo = stFunctionRepo;
            _stFunctionBlockRepo = stFunctionBlockRepo;
            _readDevicePacketFile = readDevicePacketFile ?? throw new ArgumentNullException(nameof(readDevicePacketFile));
            _stContextProcessor = stCommandProcessor;
            // Created here directly rather than injected; it is used only to find the firmware
            // address for container version 2 devices.
            _determineFirmwareAddress = new DetermineFirmwareAddressService();
            _runProgramBuilderFile = runProgramBuilderFile;
            _systemFunctionBlockRepo = systemFunctionBlockRepo;
            _packagePathProvider = packagePathProvider ?? throw new ArgumentNullException(nameof(packagePathProvider));
        }

        private readonly IGetFirmwareService _getFirmwareService;

        private readonly IEventAggregator _eventAggregator;

        private readonly IFormView _mainView;

        private readonly ExternalBuildingEnvironmentFactory _externalBuildingEnvironmentFactory;

        private readonly IMappingParameterRepository _mappingParameterRepository;

        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

        private readonly IFunctionRepository _stFunctionRepo;

        private readonly IFunctionBlockRepository _stFunctionBlockRepo;

        private readonly IReadDevicePacketFileService _readDevicePacketFile;

        /// <summary>
        /// Handed to CompileProgramService at each build, which calls it when a
        /// CompilationStartedEvent arrives.
        /// </summary>
        private readonly ICommandProcessor _stContextProcessor;

        private readonly DetermineFirmwareAddressService _determineFirmwareAddress;

        private readonly IRunProgramBuilderFile _runProgramBuilderFile;

        private readonly ISystemFunctionBlockRepository _systemFunctionBlockRepo;

        private readonly IPackagePathProvider _packagePathProvider;

        #region Overrides of BaseCommandProcessor

        /// <inheritdoc />
        protected override CommandResult HandleCommand(Command command) => command switch
        {
            BuildProjectCommand => HandleBuildProjectCommand(),
            GetProjectSettingsCommand => HandleGetProjectSettingsCommand(),
            _ => throw new UnhandledCommandException(command)
        };

        /// <summary>
        /// Throws InvalidOperationException when no device description is defined. hasKeyFile stays
        /// null for devices that cannot set a key, so the caller can tell "not applicable" apart
        /// from "no key file".
        /// </summary>
        private CommandResult HandleGetProjectSettingsCommand()
        {
            var deviceDesc = _mainView.Presenter.GetDeviceDescription()
                             ?? throw new InvalidOperationException(Properties.Resources.DeviceDescriptionNotDefined);
            bool? hasKeyFile = deviceDesc.CanSetKey
                ? _mainView.Presenter.HasProjectProgramKeyFile()
                : null;

            // Only container version 2 has a firmware address. For example, VersionContainers = 2
            // passes the family, cast with "as" to ContainersVer2System, to the address service; 0
            // or 1 gives null; any other version throws NotSupportedException.
            ushort? firmwareAddr = deviceDesc.DeviceFamily.VersionContainers switch
            {
                0 or 1 => null,
                2 => _determineFirmwareAddress.DetermineFromDeviceDescription(
                    deviceDesc.DeviceFamily as ContainersVer2System),
                _ => throw new NotSupportedException()
            };

            // The firmware's version and data are read without a null check on the result.
            var firmware = _getFirmwareService.GetByDeviceDescription(deviceDesc);

            return new GetProjectSettingsResultVer2(
                hasKeyFile,
                deviceDesc.LoaderDeviceVersion,
                deviceDesc.LoaderVersion,
                deviceDesc.Name,
                deviceDesc.Dev,
                firmware.Version.ToString(),
                firmware.Data,
                deviceDesc.DeviceFamily.VersionContainers,
                deviceDesc.CodePage,
                firmwareAddr,
                deviceDesc.IsScpProtocolSupported);
        }

        /// <summary>
        /// Returns SuccessfulResult as soon as compilation has been started, not when it finishes.
        /// A failure inside the task is reported only through errorStreamOut, never through this
        /// command's result.
        /// </summary>
        private CommandResult HandleBuildProjectCommand()
        {
            // Both objects send their output through the event aggregator instead of to a concrete
            // view.
            var programmingView = new ProgrammingViewProxy(_eventAggregator);
            var errorStreamOut = new NotifyOnError(_eventAggregator);

            var document = _mainView.GetProjectDocument();
            
            var compilerFactory = document.CompilerFactory;
            var mainDeviceDescription = _mainView.Presenter.CreateDevicesConfiguration().GetMainDeviceConfiguration()
                .DeviceDescription;
            // The compiler is made for the document's main drawing view and the main device's
            // description from a freshly created devices configuration.
            var compiler = compilerFactory.CreateCompiler(document.GetMainView() as DrawingView, mainDeviceDescription, true);
            
            var controller = new ProgrammingController(_eventAggregator);
            // Picks the default or the external build environment from the device's container
            // version; see CreateBuildEnvironment.
            var buildEnvironment = CreateBuildEnvironment();
            
            // One repository per build, shared by the compile step and by the ST function and
            // function block building handlers, so they all see the same compiled networks for
            // this run.
            var compiledProgramNetworkRepo = new CompiledProgramNetworkRepository();
            var compileProgramService = new CompileProgramService(_stContextProcessor);
            
            var stFunctionStartedEventHandler =
                new StFunctionBuildingStartedEventHandler(_stFunctionRepo, compiledProgramNetworkRepo);
            var stFunctionBlockStartedEventHandler =
                new StFunctionBlockBuildingStartedEventHandler(_stFunctionBlockRepo, compiledProgramNetworkRepo,
                    _systemFunctionBlockRepo);
            
            // The handlers are registered before the task starts so that events raised early in
            // the run are not missed. Union joins all registrations into one disposable, which is
            // released when the task ends.
            var registrationRemover = RegisterAsyncHandler<CompilationCompletedEvent>(HandleCompilationCompletedEvent)
                .Union(RegisterHandler<FunctionBuildingStartedEvent>(stFunctionStartedEventHandler.Handle))
                .Union(RegisterHandler<FunctionBlockBuildingStartedEvent>(stFunctionBlockStartedEventHandler.Handle))
                .Union(RegisterAsyncHandler<CompilationStartedEvent>(ev =>
                {
                    // Compiles synchronously inside the handler and then returns an already
                    // completed task.
                    compileProgramService.Compile(ev.LogicGenerator, compiledProgramNetworkRepo);
                    return Task.FromResult(false);
                }))
                ;

            // The presenter runs the write of the user program as its compilation task; the event
            // handlers registered above react to the events raised during it.
            var task = _mainView.Presenter.RunCompilationTask(() => _mainView.Presenter.WriteUserProgramAsync(
                mainDeviceDescription,
                compiler,
                buildEnvironment,
                controller,
                programmingView, errorStreamOut));

            // Runs only if the task faults. Flatten merges nested AggregateExceptions into one
            // before it is written out. The scheduler comes from the current
            // SynchronizationContext, so this method must be called on a thread that has one, such
            // as the UI thread; otherwise FromCurrentSynchronizationContext throws.
            task.ContinueWith(
                t => { errorStreamOut.WriteMessage(t.Exception!.Flatten()); },
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted,
                TaskScheduler.FromCurrentSynchronizationContext());

            // No continuation filter is set, so the handlers are removed after success, fault or
            // cancellation alike. ExecuteSynchronously removes them on the thread that completes
            // the task.
            task.ContinueWith(_ => registrationRemover.Dispose(),
                TaskContinuationOptions.ExecuteSynchronously);

            return SuccessfulResult.Instance;
        }

        /// <summary>
        /// Wraps the event's variables in a domain repository and an adapter, then hands ev.Program
        /// to each calculation. Retain usage is counted from variables and extension modules. RAM
        /// usage is counted from variables, extension modules and master Modbus remote slave
        /// devices. Request count is computed from remote variables.
        /// </summary>
        private Task HandleCompilationCompletedEvent(CompilationCompletedEvent ev)
        {
            var variableInfoAdapter =
                new ContainersVer2.VariableInfoRepository(new DomainLayer.VariableInfoRepository(ev.Variables));
            var calculateSystemRetainUsage = new CalculateSystemRetainUsage();
            calculateSystemRetainUsage.CalculateByVariables(variableInfoAdapter, ev.Program,
                _mappingParameterRepository);

            // Extension models are read again for each calculation; OfType skips any model that is
            // not a DeviceExtensionModel.
            calculateSystemRetainUsage.CalculateByExtensionModules(
                _projectSettingsModelRepository.GetDeviceExtensionModels().OfType<DeviceExtensionModel>(),
                ev.Program);

            var calculateSystemRamUsage = new CalculateSystemRamUsage();
            calculateSystemRamUsage.CalculateByVariables(variableInfoAdapter, ev.Program,
                _mappingParameterRepository);
            calculateSystemRamUsage.CalculateByExtensionModules(
                _projectSettingsModelRepository.GetDeviceExtensionModels().OfType<DeviceExtensionModel>(),
                ev.Program);

            var remoteSlaveDeviceRepo = new RemoteSlaveDeviceRepository(_projectSettingsModelRepository);

            calculateSystemRamUsage.CalculateByMasterModbus(remoteSlaveDeviceRepo, ev.Program);

            var calculateRequestCountService =
                new CalculateRequestCountService(_mainView.Presenter.GetDeviceDescription());

            // Only RemoteNetworkVariableInfo entries whose VariableModel is a RemoteVariableModel
            // are counted; other variables, and null models, are dropped by the OfType filters.
            calculateRequestCountService.Calculate(
                ev.Variables.OfType<RemoteNetworkVariableInfo>()
                    .Select(item => item.VariableModel).OfType<RemoteVariableModel>());

            return Task.FromResult(false);
        }
        
        /// <summary>
        /// The external environment is built in a local function so that its repositories and write
        /// service are created only for container version 2.
        /// </summary>
        private IBuildEnvironment CreateBuildEnvironment()
        {
            DeviceDescription currentDeviceDescription = _mainView.Presenter.GetDeviceDescription();

            IBuildEnvironment CreateExternalBuildEnvironment()
            {
                // The same record repository instance is given to both the write service and the
                // environment factory, so both work on one set of additional file records.
                var additionalFileRecordRepository = new AdditionalFileRecordRepository();
                var deviceSystemFileRepository =
                    new DeviceSystemFileRepository(_readDevicePacketFile, _packagePathProvider);

                var writeCurrentProgramService = new WriteCurrentProgramService(
                    currentDeviceDescription,
                    _eventAggregator,
                    additionalFileRecordRepository,
                    deviceSystemFileRepository, 
                    _runProgramBuilderFile);

                return _externalBuildingEnvironmentFactory.Create(
                    writeCurrentProgramService,
                    additionalFileRecordRepository);
            }
            
            // Versions 0 and 1 use the default environment built on the main view and its
            // presenter; any other version than 0, 1 or 2 throws NotSupportedException.
            return currentDeviceDescription.DeviceFamily.VersionContainers switch
            {
                0 or 1 => new DefaultBuildEnvironment(_mainView.Presenter, _mainView),
                2 => CreateExternalBuildEnvironment(),
                _ => throw new NotSupportedException()
            };
        }
        
        #endregion Overrides of BaseCommandProcessor
    }
}

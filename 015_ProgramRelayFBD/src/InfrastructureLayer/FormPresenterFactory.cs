/*
 * Builds one FormPresenter per call. It keeps a large set of shared services taken once by the
 * constructor and combines them with the per-window objects handed to Create. The constructor only
 * stores references, so every presenter built by the same factory shares the same service
 * instances. Create builds a few small helpers for each window and passes everything to
 * FormPresenter's constructor. It then sets the presenter's task scheduler from the calling
 * thread's synchronization context, so Create has to run on a thread that has one, such as the UI
 * thread.
 */
using CommandProcessor;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Analytics;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.DeviceTargets;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Details;
using System;

namespace ProgramRelayFBD.InfrastructureLayer
{
    /// <summary>
    /// Holds no state of its own beyond the injected references. Calling Create twice yields two
    /// independent presenters that still share every field below.
    /// </summary>
    public sealed class FormPresenterFactory
    {
        /// <summary>
        /// All fields are readonly and assigned only in the constructor. They are handed unchanged
        /// to each FormPresenter, so a service that keeps state keeps it across every presenter
        /// built by this factory.
        /// </summary>
        private readonly DeviceParameterFactory _deviceParameterFactory;
        private readonly IPluginManagerDialog _pluginManager;
        private readonly IShowViewServices _viewAdapters;
        /// <summary>
        /// Declared as the interface type, but the constructor fills it from a FunctionRepository
        /// parameter named stCodeElementRepo.
        /// </summary>
        private readonly IFunctionRepository _stFunctionRepo;
        private readonly IProjectSettingsModelRepository _modelInfoRepository;
        private readonly IMappingParameterRepository _mappingParameterRepository;
        private readonly IDeviceExtensionTargetRepository _deviceExtensionTargetRepo;
        private readonly IUtilitiesPacketRepository _utilitiesPacketRepository;
        private readonly ISimulationVariableRepository _simulationVariableRepo;
        private readonly IReadDevicePacketFileService _readZipFileService;
        private readonly ITaskDelayService _taskDelayService;
        private readonly IDebuggingTransportFactory _debuggingTransportFactory;
        private readonly IDevicesPasswordRepository _devicesPasswordRepo;
        private readonly IRunProgramBuilderFile _runProgramBuilderFile;
        private readonly IDeviceSettingsPresenterFactory _deviceSettingsPresenterFactory;
        /// <summary>
        /// Holds the AddOnsInstallerFacade received as generalFactory. It is passed to
        /// FormPresenter right after serializationPresenter.
        /// </summary>
        private readonly AddOnsInstallerFacade _generalFactory;
        private readonly IShowStartOnlineDebugView _showStartOnlineDebugView;
        /// <summary>
        /// Kept as the concrete FunctionBlockTemplateRepository, not an interface, and forwarded as
        /// is.
        /// </summary>
        private readonly FunctionBlockTemplateRepository _stFunctionBlockRepo;
        private readonly IFunctionMetaDataRepository _stFunctionMetaDataRepo;
        private readonly IFunctionBlockMetaDataRepository _functionBlockMetaDataRepo;
        private readonly ILoadOnlineComponentsToLocalLibraryService _loadOnlineComponentsToLocalLibrary;
        private readonly IReadFromFileService _readFromFileService;
        private readonly IShowComponentManager _showComponentManager;
        private readonly IMetaDataReader _metaDataReadersChain;
        private readonly DeviceTemplateRepository _deviceTemplateRepository;
        private readonly ShowComponentManagerService _showComponentManagerService;
        private readonly ISystemFunctionBlockRepository _systemFunctionBlockRepo;
        private readonly IInitializeLocalLibraryService _initializeLocalLibraryService;
        private readonly IComponentManagerOnlineProxy _onlineProxy;
        private readonly IOnlineComponentDeserializer _onlineComponentDeserializer;
        private readonly IImportComponentsToLocalLibraryService _importComponentsToLocalLibrary;
        private readonly ICreateNewProjectService _createNewProjectService;
        private readonly IExportComponentsFromLocalLibraryService _exportComponentsFromLocalLibraryService;
        private readonly ICopyFileService _copyFileService;
        private readonly ILoadFileService _loadFileService;
        private readonly IAnalyticsFacade _analytics;
        private readonly RemoveComponentsService _removeComponentsService;
        private readonly DisplayComponentDataService _displayComponentDataService;
        private readonly IComponentsStatusSynchronizer _componentsStatusSynchronizer;
        private readonly IReadFileFromServerService _readFileFromServerService;
        private readonly IVariableUniqueIdModificatorRepository _variableUniqueIdModificatorRepository;
        private readonly IVariableUniqueIdModificatorSerializer _variableUniqueIdModificatorSerializer;
        private readonly ITimeSource _timeSource;
        private readonly StComponentSimulator _stComponentSimulator;
        private readonly IUpdateStComponentOnSchemeService _updateStComponentOnSchemeService;
        private readonly ProgramKeyReader _programKeyReader;
        private readonly DescriptionItemSerializer _descriptionItemSerializer;
        private readonly ITaskLauncher _taskLauncher;
        private readonly ISimulationParametersRepository _simulationParametersRepository;
        private readonly IScpConnection _scpConnection;
        private readonly ITargetPlatformRulesFactory _targetPlatformRulesFactory;
        private readonly IParametersFromContainersMatchingRepository _parameterTransitionRepository;
        private readonly ITargetPathProvider _targetPathProvider;
        private readonly IDeviceInformationReaderServiceFactory _deviceInformationReaderServiceFactory;
        private readonly IOnlineBasePathsProvider _onlineBasePathsProvider;
        private readonly IObsoleteDeviceTargetRepository _obsoleteDeviceTargetRepo;
        private readonly LoadInformationMessageFromServerService _loadInformationMessageFromServerService;
        private readonly InformationMessageTranslator _informationMessageTranslator;
        private readonly FilterInformationMessagesService _filterInformationMessagesService;
        private readonly IPackagePathProvider _packagePathProvider;
        private readonly ITruncateNameToMaxLengthService _truncateNameToMaxLengthService;


        /// <summary>
        /// Parameters arrive in a different order from the field declarations and from
        /// FormPresenter's argument list. When adding a dependency, match fields and parameters by
        /// name, not by position. Only three parameters are null-checked; every other parameter is
        /// stored even when null, and such a null reaches FormPresenter unchanged.
        /// </summary>
        public FormPresenterFactory(
            AddOnsInstallerFacade generalFactory,
            DeviceParameterFactory deviceParameterFactory,
            IPluginManagerDialog pluginManager,
            IDeviceSettingsPresenterFactory deviceSetiingsComponentsProviderFactory,
            IShowViewServices viewAdapters,
            FunctionRepository stCodeElementRepo,
            IProjectSettingsModelRepository modelInfoRepository,
            IMappingParameterRepository mappingParameterRepository,
            IDeviceExtensionTargetRepository deviceExtensionTargetRepo, 
            IUtilitiesPacketRepository utilitiesPacketRepository,
            ISimulationVariableRepository simulationVariableRepo,
            IReadDevicePacketFileService readZipFileService,
            IRunProgramBuilderFile runProgramBuilderFile,
            ITaskDelayService taskDelayService,
            IDebuggingTransportFactory debuggingTransportFactory,
            IDevicesPasswordRepository devicesPasswordRepo,
            IShowStartOnlineDebugView showStartOnlineDebugView,
            FunctionBlockTemplateRepository stFunctionBlockRepo,
            IFunctionMetaDataRepository stFunctionMetaDataRepo,
            IFunctionBlockMetaDataRepository functionBlockMetaDataRepo,
            ILoadOnlineComponentsToLocalLibraryService loadOnlineComponentsToLocalLibrary,
            IReadFromFileService readFromFileService,
            IShowComponentManager showComponentManager,
            IMetaDataReader metaDataReadersChain,
            DeviceTemplateRepository deviceTemplateRepository,
            ShowComponentManagerService showComponentManagerService,
            ISystemFunctionBlockRepository systemFunctionBlockRepo,
            IInitializeLocalLibraryService initializeLocalLibraryService,
            IComponentManagerOnlineProxy onlineProxy,
            IOnlineComponentDeserializer onlineComponentDeserializer,
            IExportComponentsFromLocalLibraryService exportComponentsFromLocalLibraryService,
            ICopyFileService copyFileService,
            ILoadFileService loadFileService,
            IAnalyticsFacade analytics,
            RemoveComponentsService removeComponentsService,
            DisplayComponentDataService displayComponentDataService,
            IComponentsStatusSynchronizer componentsStatusSynchronizer,
            IReadFileFromServerService readFileFromServerService,
            IImportComponentsToLocalLibraryService importComponentsToLocalLibrary,
            ICreateNewProjectService createNewProjectService,
            IVariableUniqueIdModificatorRepository variableUniqueIdModificatorRepository,
            IVariableUniqueIdModificatorSerializer variableUniqueIdModificatorSerializer,
            ITimeSource timeSource,
            StComponentSimulator stComponentSimulator,
            IUpdateStComponentOnSchemeService updateStComponentOnSchemeService,
            ProgramKeyReader programKeyReader,
            DescriptionItemSerializer descriptionItemSerializer,
            ITaskLauncher taskLauncher,
            ISimulationParametersRepository simulationParametersRepository,
            IScpConnection scpConnection,
            ITargetPlatformRulesFactory targetPlatformRulesFactory,
            IParametersFromContainersMatchingRepository parameterTransitionRepository,
            ITargetPathProvider targetPathProvider,
            IDeviceInformationReaderServiceFactory deviceInformationReaderServiceFactory,
            IOnlineBasePathsProvider onlineBasePathsProvider,
            IObsoleteDeviceTargetRepository obsoleteDeviceTargetRepo,
            LoadInformationMessageFromServerService loadInformationMessageFromServerService,
            InformationMessageTranslator informationMessageTranslator,
            FilterInformationMessagesService filterInformationMessagesService,
            IPackagePathProvider packagePathProvider,
            ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
        {
            // Plain one-to-one assignments. Forgetting one leaves that field null for every
            // presenter this factory creates.
            _generalFactory = generalFactory;
            _deviceParameterFactory = deviceParameterFactory;
            _pluginManager = pluginManager;
            _viewAdapters = viewAdapters;
            _stFunctionRepo = stCodeElementRepo;
            _modelInfoRepository = modelInfoRepository;
            _mappingParameterRepository = mappingParameterRepository;
            _deviceExtensionTargetRepo = deviceExtensionTargetRepo;
            _utilitiesPacketRepository = utilitiesPacketRepository;
            _simulationVariableRepo = simulationVariableRepo;
            _readZipFileService = readZipFileService;
            _taskDelayService = taskDelayService;
            _debuggingTransportFactory = debuggingTransportFactory;
            // Fails at construction instead of later inside a presenter: a null password
            // repository throws ArgumentNullException here.
            _devicesPasswordRepo = devicesPasswordRepo ?? throw new ArgumentNullException(nameof(devicesPasswordRepo));
            _showStartOnlineDebugView = showStartOnlineDebugView;
            _stFunctionBlockRepo = stFunctionBlockRepo;
            _stFunctionMetaDataRepo = stFunctionMetaDataRepo;
            _functionBlockMetaDataRepo = functionBlockMetaDataRepo;
            _loadOnlineComponentsToLocalLibrary = loadOnlineComponentsToLocalLibrary;
            _readFromFileService = readFromFileService;
            _showComponentManager = showComponentManager;
            _metaDataReadersChain = metaDataReadersChain;
            _runProgramBuilderFile = runProgramBuilderFile;
            // The parameter named deviceSetiingsComponentsProviderFactory is stored in the
            // device-settings presenter factory field.
            _deviceSettingsPresenterFactory = deviceSetiingsComponentsProviderFactory;
            _deviceTemplateRepository = deviceTemplateRepository;
            _showComponentManagerService = showComponentManagerService;
            _systemFunctionBlockRepo = systemFunctionBlockRepo;
            _initializeLocalLibraryService = initializeLocalLibraryService;
            _onlineProxy = onlineProxy;
            _onlineComponentDeserializer = onlineComponentDeserializer;
            _importComponentsToLocalLibrary = importComponentsToLocalLibrary;
            _createNewProjectService = createNewProjectService;
            _variableUniqueIdModificatorRepository = variableUniqueIdModificatorRepository;
            _variableUniqueIdModificatorSerializer = variableUniqueIdModificatorSerializer;
            _timeSource = timeSource;
            _stComponentSimulator = stComponentSimulator;
            _updateStComponentOnSchemeService = updateStComponentOnSchemeService;
            _exportComponentsFromLocalLibraryService = exportComponentsFromLocalLibraryService;
            _copyFileService = copyFileService;
            _loadFileService = loadFileService;
            _analytics = analytics;
            _removeComponentsService = removeComponentsService;
            _displayComponentDataService = displayComponentDataService;
            _componentsStatusSynchronizer = componentsStatusSynchronizer;
            _readFileFromServerService = readFileFromServerService;
            _programKeyReader = programKeyReader;
            _descriptionItemSerializer = descriptionItemSerializer;
            _taskLauncher = taskLauncher;
            _simulationParametersRepository = simulationParametersRepository;
            _scpConnection = scpConnection;
            _targetPlatformRulesFactory = targetPlatformRulesFactory;
            _parameterTransitionRepository = parameterTransitionRepository;
            _targetPathProvider = targetPathProvider;
            _deviceInformationReaderServiceFactory = deviceInformationReaderServiceFactory;
            _onlineBasePathsProvider = onlineBasePathsProvider;
            _obsoleteDeviceTargetRepo = obsoleteDeviceTargetRepo;
            _loadInformationMessageFromServerService = loadInformationMessageFromServerService;
            _informationMessageTranslator = informationMessageTranslator;
            _filterInformationMessagesService = filterInformationMessagesService;
            // Like the password repository, these two dependencies are rejected at once when null,
            // with ArgumentNullException naming the parameter.
            _packagePathProvider = packagePathProvider ?? throw new ArgumentNullException(nameof(packagePathProvider));
            _truncateNameToMaxLengthService = truncateNameToMaxLengthService ?? throw new ArgumentNullException(nameof(truncateNameToMaxLengthService));
        }

        /// <summary>
        /// Takes the collaborators that belong to one window and its project: view, serialization,
        /// repositories, command processor and dialogs. The factory-wide services supply the rest.
        /// Nothing from this call is cached, so each call produces fresh per-window helpers.
        /// </summary>
        internal FormPresenter Create(IFormView view,
            SerializationPresenter serializationPresenter,
            IMainFrameFacade facade,
            IDeviceTargetRepository deviceTargets,
            IEventAggregator eventAggregator,
            ICommandProcessor stCommandProcessor,
            IContainerTemplateRepository containerTemplateRepository,
            IDescriptionItemRepository descriptionItemRepository,
            IDrawingDocumentRepository drawingDocumentRepo,
            IShowProgrammingViewService showProgrammingViewService,
            IShowSelectFirmwareForm showSelectFirmwareForm,
            IImportComponentToProject importFromFileService)
        {
            // Uses view.Window as the owner for any dialog it shows, and gets its own new
            // DeviceInterfacesDescriptionBuilder on each call.
            var selectDeviceService = new SelectDeviceService(deviceTargets, view.Window, new DeviceInterfacesDescriptionBuilder());
            // Also owned by view.Window. It reads the shared project settings repository to find
            // variable references before removal.
            var showRemoveService = new ShowVariableReferencesToRemoveService(view.Window, _modelInfoRepository);
            // A single collection is created here on purpose. The same instance goes both to the
            // visualization loader and to FormPresenter, so buttons added through one are visible
            // through the other. Creating two separate collections would break that link.
            var toolbarButtonCollection = new ToolbarButtonCollection();

            // Built before the presenter because FormPresenter receives it as a constructor
            // argument. It shares the event aggregator, facade, device targets and simulation
            // variable repository with the presenter.
            VisualizationModuleLoader visualizationModuleLoader = new VisualizationModuleLoader(eventAggregator, facade,
                _simulationVariableRepo, toolbarButtonCollection, _modelInfoRepository, deviceTargets,
                _variableUniqueIdModificatorSerializer);

            // The arguments are positional and must follow FormPresenter's constructor order
            // exactly. Inline objects such as the status panel presenter (given the same view),
            // the ClipboardTool and the ShowProgressForm (given the view and null) are new for
            // each presenter. CurrentTaskScheduler is set by the object initializer, which runs
            // only after the constructor returns, so the constructor body cannot use it.
            // TaskScheduler.FromCurrentSynchronizationContext throws InvalidOperationException
            // when the calling thread has no synchronization context.
            return new FormPresenter(view, serializationPresenter, _generalFactory, _deviceParameterFactory, facade,
                _pluginManager, deviceTargets, _obsoleteDeviceTargetRepo,
                _deviceSettingsPresenterFactory, _viewAdapters, _taskLauncher, selectDeviceService, eventAggregator,
                toolbarButtonCollection, new StatusPanelIndicatorsPresenter(
                    new InitializeIndicatorsService(), view), stCommandProcessor, _stFunctionRepo,
                _mappingParameterRepository, _modelInfoRepository, _deviceExtensionTargetRepo, containerTemplateRepository,
                descriptionItemRepository, drawingDocumentRepo, showProgrammingViewService,
                visualizationModuleLoader,
                _simulationVariableRepo, new ClipboardTool(), _utilitiesPacketRepository, _readZipFileService,
                _taskDelayService, _runProgramBuilderFile,
                _debuggingTransportFactory,
                _devicesPasswordRepo, _showStartOnlineDebugView, _stFunctionBlockRepo,
                _stFunctionMetaDataRepo, _functionBlockMetaDataRepo, _showComponentManager, _readFromFileService,
                _loadOnlineComponentsToLocalLibrary, _metaDataReadersChain, _deviceTemplateRepository,
                _showComponentManagerService, _systemFunctionBlockRepo,
                _initializeLocalLibraryService, _onlineProxy, _onlineComponentDeserializer,
                _exportComponentsFromLocalLibraryService,
                _importComponentsToLocalLibrary, showSelectFirmwareForm, _createNewProjectService, _copyFileService,
                _loadFileService, _analytics, _removeComponentsService,
                _displayComponentDataService, _componentsStatusSynchronizer, _readFileFromServerService,
                importFromFileService,
                _variableUniqueIdModificatorRepository, _variableUniqueIdModificatorSerializer, _timeSource,
                _stComponentSimulator, _updateStComponentOnSchemeService, _programKeyReader,
                _descriptionItemSerializer,
                _simulationParametersRepository, _scpConnection, _targetPlatformRulesFactory,
                _parameterTransitionRepository, showRemoveService, _targetPathProvider,
                _deviceInformationReaderServiceFactory,
                new ShowProgressForm(view, null),
                _onlineBasePathsProvider, _loadInformationMessageFromServerService, _informationMessageTranslator,
                _filterInformationMessagesService, _packagePathProvider, _truncateNameToMaxLengthService)
            { CurrentTaskScheduler = System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext() };
        }
    }
}

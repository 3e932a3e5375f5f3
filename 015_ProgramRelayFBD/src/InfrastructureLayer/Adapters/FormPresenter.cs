/*
 * Defines the fields, events and properties of the form view's presenter together with a wider set
 * of window operations on it. The constructor stores the injected services and builds the helpers
 * that combine several of them. It then fills _mapVersions from LoadDeviceVersionMapService, and
 * GetVersionScheme reads that list. Scheme documents are tracked in _schemeDocuments, which the
 * description-update methods walk. ST function and function block editors live as dock manager
 * tabs, which the tab methods find through the id of their code element. The remaining methods
 * change the target platform under a progress form, edit device settings and carry the modules
 * chosen there into the project, check for updates, load server messages and write the -info file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using CommandProcessor;
using DomainTemplates;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Jalmenex;
using Jalmenex.Compiling;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using Jalmenex.TransportLevel;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Analytics;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using ProgramRelayFBD.ApplicationLayer.DeviceSettings;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.ApplicationLayer.ST.Simulation;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.DeviceTargets;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST.Exporting;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableListPanel;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.SchemeEditor;
using ProgramRelayFBD.PresentationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed partial class FormPresenter :
        MVP.BasePresenter<IFormView>,
        IConfigurationParameters,
        IPipeCommands,
        INotifyPropertyChanged,
        ISelectVariableService,
        IProjectSettingsFacade,
        IDeviceDescriptor,
        INetworkDevicesInfo,
        IProjectModifier,
        IShowingMessage,
        IMacroesLoader,
        IMainPresenter,
        ISchemeDocumentCollection,
        ISimulationController,
        IElementEditorPresenter,
        DomainTemplates.IDomainEventHandler<DeviceTargetWasDeployedEvent>,
        ILoadVisualizationModuleService
    {
        /// <summary>
        /// The constructor hands this list object to CompilerFactoryProvider and then fills it from
        /// LoadDeviceVersionMapService; GetVersionScheme searches it.
        /// </summary>
        private readonly List<VersionSchema> _mapVersions = new();
        /// <summary>
        /// Read during field initialization, so it is the synchronization context of the thread
        /// that constructs the presenter, or null when that thread has none.
        /// </summary>
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;
        /// <summary>
        /// The view is also passed to the base constructor; the members here reach it through this
        /// field.
        /// </summary>
        private readonly IFormView _view;
        private IDictionary<string, string> _helpPages;
        private bool _isExecutingSimulatorStep;
        private bool _isProgramming;
        /// <summary>
        /// Backs WatchPanelVisible, whose setter raises WatchPanelVisibleChanged only when this
        /// value actually changes.
        /// </summary>
        private bool _watchPanelVisible;
        private NButton _updatesStatusPanel;
        private readonly AddOns.AddOnsInstallerFacade _addOnsInstallerFacade;
        private readonly IMainFrameFacade _mainFrameFacade;
        private readonly IPluginManagerDialog _pluginManager;
        private readonly IDeviceParameterFactory _deviceParameterFactory;
        private readonly IShowProgrammingViewService _showProgrammingViewService;
        private readonly IVisualizationModuleLoader _visualizationModuleLoader;
        /// <summary>
        /// Not readonly, because the CurrentTaskScheduler setter may replace it after construction;
        /// CheckUpdates reads it each time it schedules a continuation.
        /// </summary>
        private TaskScheduler _currentTaskScheduler;
        private readonly IShowProgressForm _showProgressForm;
        private readonly ApplicationLayer.OnlineResources.IOnlineBasePathsProvider _onlineBasePathsProvider;
        private readonly ApplicationLayer.Simulation.DebuggingSettingsViewModel _debuggingSettings;
        /// <summary>
        /// Holds no null and no repeated document, as AddDocumentToSchemeCollection enforces;
        /// GetSchemeDocuments exposes this list object itself.
        /// </summary>
        private readonly List<DrawingDocument> _schemeDocuments;
        private readonly TaskManager _updatingProgramTaskManager;
        private readonly ApplicationLayer.SchemeEditor.IVariableReferenceService _variableReferenceService;
        private readonly ApplicationLayer.OnlineDebugging.OnlineDebuggingService _onlineDebuggingService;
        private readonly ProgramRelayFBD.InfrastructureLayer.Adapters.VariableListPanel.VariablesListPresenter _variablesPanelPresenter;
        private readonly InitializeElementService _initializeElementService;
        private readonly IDeviceSettingsPresenterFactory _deviceSettingsPresenterFactory;
        private readonly IShowViewServices _showViewServices;
        private readonly SessionConfiguration _sessionConfiguration;
        private readonly IShowVariablesManager _showVariablesManager;
        private readonly IDeviceExtensionTargetRepository _deviceModuleTargetRepository;
        private readonly ITaskLauncher _compilationTaskLauncher;
        private readonly ISelectDeviceService _selectDeviceService;
        private readonly IEventAggregator _eventAggregator;
        private readonly ISimulationVariableRepository _projectSimulationVariableRepo;
        private readonly IClipboardTool _clipboardTool;
        private readonly IUtilitiesPacketRepository _utilitiesPacketRepository;
        private readonly ContainersVer2.IReadDevicePacketFileService _readDevicePacketFile;
        private readonly IDebuggingTransportFactory _debuggingTransportFactory;
        private readonly ApplicationLayer.Simulation.IToolbarCommandCollection _toolbarButtonsFromOtherContexts;
        private readonly CompilerFactoryProvider _compilerFactoryResolver;
        private readonly OnlineDebugging.IShowStartOnlineDebugView _showStartOnlineDebugView;
        private readonly IFunctionMetaDataRepository _functionMetaDataRepo;
        private readonly IFunctionBlockMetaDataRepository _functionBlockMetaDataRepo;
        private readonly OnlineResources.IShowComponentManager _showComponentManager;
        private readonly IReadFromFileService _readFromFileService;
        private readonly ApplicationLayer.OnlineResources.ILoadOnlineComponentsToLocalLibraryService _loadOnlineComponentsToLocalLibrary;
        private readonly Jalmenex.ExternalInterfaces.Interfaces.IMetaDataReader _metaDataReadersChain;
        private readonly IVariableUniqueIdModificatorRepository _variableUniqueIdModificatorRepository;
        private readonly DeployMainDeviceTargetService _deployMainDeviceTarget;
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;
        private readonly OnlineResources.DeviceTemplateRepository _deviceTemplateRepository;
        private readonly ApplicationLayer.OnlineResources.ShowComponentManagerService _showComponentManagerService;
        private readonly ISystemFunctionBlockRepository _standardFunctionBlockRepo;
        private readonly ApplicationLayer.OnlineResources.IInitializeLocalLibraryService _initializeLocalLibraryService;
        private readonly ApplicationLayer.OnlineResources.IComponentManagerOnlineProxy _onlineProxy;
        private readonly ApplicationLayer.OnlineResources.IOnlineComponentDeserializer _onlineComponentDeserializer;
        private readonly ApplicationLayer.OnlineResources.IImportComponentsToLocalLibraryService _importComponentsToLocalLibrary;
        private readonly IShowSelectFirmwareForm _showSelectFirmwareForm;
        private readonly ICreateNewProjectService _createNewProjectService;
        private readonly ApplicationLayer.OnlineResources.IExportComponentsFromLocalLibraryService _exportComponentsFromLocalLibraryService;
        private readonly ApplicationLayer.Importing.IImportComponentToProject _importComponentToProjectService;
        private readonly ContainersVer2.Serialization.IVariableUniqueIdModificatorSerializer _variableUniqueIdModificatorSerializer;
        private readonly ITimeSource _timeSource;
        private readonly ST.Simulation.StComponentSimulator _stComponentSimulator;
        private readonly ApplicationLayer.ST.IUpdateStComponentOnSchemeService _updateStComponentOnSchemeService;
        private readonly ICopyFileService _copyFileService;
        private readonly ApplicationLayer.OnlineResources.ILoadFileService _loadFileService;
        private readonly ApplicationLayer.OnlineResources.IReadFileFromServerService _readFileFromServerService;
        private readonly ApplicationLayer.OnlineResources.RemoveComponentsService _removeComponentsService;
        private readonly ApplicationLayer.Analytics.IAnalyticsFacade _analytics;
        private readonly ApplicationLayer.OnlineResources.DisplayComponentDataService _displayComponentDataService;
        private readonly ApplicationLayer.OnlineResources.IComponentsStatusSynchronizer _componentsStatusSynchronizer;
        private readonly Details.ProjectPropertyPageFactory _projectPropertyPageFactory;
        private readonly ProgramKeyReader _programKeyReader;
        private readonly ProgramRelayFBD.InfrastructureLayer.Adapters.ST.Exporting.ExportStProgramElementToClipboardService _exportStComponentsToClipboardService;
        private readonly ISimulationParametersRepository _simulationParametersRepository;
        private readonly ITargetPlatformRulesFactory _targetPlatformRulesFactory;
        private readonly IParametersFromContainersMatchingRepository _parametersFromContainersMatchingRepository;
        private readonly ApplicationLayer.Interfaces.IShowVariableReferencesToRemoveService _showVariableReferencesToRemoveService;
        private readonly ApplicationLayer.ST.Simulation.EnableSimulationModeService _enableSimulationModeService;
        private readonly ApplicationLayer.ST.Simulation.StartRuntimeModeService _startRuntimeModeService;
        private readonly ApplicationLayer.ST.Simulation.RunSimulationStepService _runSimulationStepService;
        private readonly ApplicationLayer.ST.Simulation.PauseSimulationService _pauseSimulationService;
        private readonly ApplicationLayer.ST.Simulation.ResetSimulationService _resetSimulationService;
        private readonly ApplicationLayer.ST.Simulation.DisableSimulationModeService _disableSimulationModeService;
        private readonly ApplicationLayer.DocumentClosedEventHandler _documentClosedHandler;
        private readonly SelectSimulationVariableService _selectSimulationVariableService;
        private readonly ApplicationLayer.Services.LoadInformationMessageFromServerService _loadInformationMessageFromServerService;
        private readonly InformationMessageTranslator _informationMessageTranslator;
        private readonly ApplicationLayer.Services.FilterInformationMessagesService _filterInformationMessagesService;
        /// <summary>
        /// Not readonly; it starts as a DefaultMainFormState over the ST command processor.
        /// </summary>
        private MainFormStates.BaseMainFormState _mainFormState;
        private readonly ApplicationLayer.ContainersVer2.IPackagePathProvider _packagePathProvider;
        private readonly ApplicationLayer.Interfaces.ITruncateNameToMaxLengthService _truncateNameToMaxLengthService;
        /// <summary>
        /// Stored from its constructor parameter without a null check.
        /// </summary>
        private readonly ApplicationLayer.ContainersVer2.IScpConnection _scpConnection;

        /// <summary>
        /// Only view, serializationPresenter, parameterFactory, visualizationModuleLoader,
        /// utilitiesPacketRepository, taskDelayService, packagePathProvider and
        /// truncateNameToMaxLengthService are rejected when null; the rest are stored as given.
        /// showViewServices has no check, yet the constructor calls it, so a null there fails with
        /// NullReferenceException. The poll service, the building environment factory and the
        /// simulation services are built from fields assigned above them, so the statements cannot
        /// be reordered freely.
        /// </summary>
        public FormPresenter(
            IFormView view,
            SerializationPresenter serializationPresenter,
            AddOnsInstallerFacade factoryFacade,
            IDeviceParameterFactory parameterFactory,
            IMainFrameFacade mainFrameFacade,
            IPluginManagerDialog pluginManager,
            IDeviceTargetRepository targetRepository,
            IObsoleteDeviceTargetRepository obsoleteDeviceTargetRepo,
            IDeviceSettingsPresenterFactory deviceSettingsPresenterFactory,
            IShowViewServices showViewServices,
            ITaskLauncher compilationTaskLauncher,
            ISelectDeviceService selectDeviceService,
            IEventAggregator eventAggregator,
            IToolbarCommandCollection toolbarButtonsFromOtherContexts,
            StatusPanelIndicatorsPresenter statusPanelIndicatorsPresenter,
            ICommandProcessor stContextProcessor,
            IFunctionRepository stFunctionRepo,
            IMappingParameterRepository mappingParameterRepository,
            IProjectSettingsModelRepository projectSettingsModelRepository,
            IDeviceExtensionTargetRepository deviceExtensionTargetRepo,
            IContainerTemplateRepository containerTemplateRepository,
            IDescriptionItemRepository descriptionItemRepository,
            IDrawingDocumentRepository drawingDocumentRepo,
            IShowProgrammingViewService showProgrammingViewService,
            IVisualizationModuleLoader visualizationModuleLoader,
            ISimulationVariableRepository simulationVariableRepo,
            IClipboardTool clipboardTool,
            IUtilitiesPacketRepository utilitiesPacketRepository,
            IReadDevicePacketFileService readZipFileService,
            ITaskDelayService taskDelayService,
            IRunProgramBuilderFile runProgramBuilderFile,
            IDebuggingTransportFactory debuggingTransportFactory,
            IDevicesPasswordRepository devicesPasswordRepo,
            IShowStartOnlineDebugView showStartOnlineDebugView,
            IFunctionBlockRepository stFunctionBlockRepo,
            IFunctionMetaDataRepository functionMetaDataRepo,
            IFunctionBlockMetaDataRepository functionBlockMetaDataRepo,
            IShowComponentManager showComponentManager,
            IReadFromFileService readFromFileService,
            ILoadOnlineComponentsToLocalLibraryService loadOnlineComponentsToLocalLibrary,
            IMetaDataReader metaDataReadersChain,
            DeviceTemplateRepository deviceTemplateRepository,
            ShowComponentManagerService showComponentManagerService,
            ISystemFunctionBlockRepository standardFunctionBlockRepo,
            IInitializeLocalLibraryService initializeLocalLibraryService,
            IComponentManagerOnlineProxy onlineProxy,
            IOnlineComponentDeserializer onlineComponentDeserializer,
            IExportComponentsFromLocalLibraryService exportComponentsFromLocalLibraryService,
            IImportComponentsToLocalLibraryService importComponentsToLocalLibrary,
            IShowSelectFirmwareForm showSelectFirmwareForm,
            ICreateNewProjectService createNewProjectService,
            ICopyFileService copyFileService,
            ILoadFileService loadFileService,
            IAnalyticsFacade analytics,
            RemoveComponentsService removeComponentsService,
            DisplayComponentDataService displayComponentDataService,
            IComponentsStatusSynchronizer componentsStatusSynchronizer,
            IReadFileFromServerService readFileFromServerService,
            IImportComponentToProject importComponentToProjectService,
            IVariableUniqueIdModificatorRepository variableUniqueIdModificatorRepository,
            IVariableUniqueIdModificatorSerializer variableUniqueIdModificatorSerializer,
            ITimeSource timeSource,
            StComponentSimulator stComponentSimulator,
            IUpdateStComponentOnSchemeService updateStComponentOnSchemeService,
            ProgramKeyReader programKeyReader,
            DescriptionItemSerializer descriptionItemSerializer,
            ISimulationParametersRepository simulationParametersRepository,
            IScpConnection scpConnection,
            ITargetPlatformRulesFactory targetPlatformRulesFactory,
            IParametersFromContainersMatchingRepository parametersFromContainersMatchingRepository,
            IShowVariableReferencesToRemoveService showVariableReferencesToRemoveService,
            ITargetPathProvider targetPathProvider,
            IDeviceInformationReaderServiceFactory deviceInformationReaderServiceFactory,
            IShowProgressForm showProgressForm,
            IOnlineBasePathsProvider onlineBasePathsProvider,
            LoadInformationMessageFromServerService loadInformationMessageFromServerService,
            InformationMessageTranslator informationMessageTranslator,
            FilterInformationMessagesService filterInformationMessagesService,
            IPackagePathProvider packagePathProvider,
            ITruncateNameToMaxLengthService truncateNameToMaxLengthService
        ) : base(view)
        {
            // The base constructor has already received view by the time this check runs.
            if(view == null)
            {
                throw new ArgumentNullException("view");
            }
            // Assigned before any helper below reads _view, such as ScrollingDrawingViewService
            // and SessionConfiguration.
            _view = view;
            _descriptionItemSerializer = descriptionItemSerializer;

            _serializationPresenter = serializationPresenter ?? throw new ArgumentNullException("serializationPresenter");
            _addOnsInstallerFacade = factoryFacade;
            _mainFrameFacade = mainFrameFacade;
            _pluginManager = pluginManager;
            _deviceParameterFactory = parameterFactory ?? throw new ArgumentNullException("parameterFactory");
            _projectSettingsModelRepo = projectSettingsModelRepository;
            _showProgrammingViewService = showProgrammingViewService;
            _visualizationModuleLoader = visualizationModuleLoader ?? throw new ArgumentNullException("visualizationModuleLoader");
            _mappingParameterRepository = mappingParameterRepository;
            _currentTaskScheduler = TaskScheduler.Default;
            _showProgressForm = showProgressForm;
            _onlineBasePathsProvider = onlineBasePathsProvider;

            // An EmptyModbusParameterCommunication goes in here, so the command works without a
            // connected device; ShowDeviceSettings passes a ModbusParameterCommunication on the
            // view's device to its own presenter.
            DeviceOptionsCreateCommand = new CreateDeviceSettingCommand(
                view,
                deviceSettingsPresenterFactory,
                projectSettingsModelRepository,
                _showProgressForm,
                new EmptyModbusParameterCommunication()
                );

            // Created here rather than injected; GetDebugSettingsViewModel hands out this single
            // instance.
            _debuggingSettings = new DebuggingSettingsViewModel();
            _schemeDocuments = new List<DrawingDocument>();
            _updatingProgramTaskManager = new TaskManager();
            // showViewServices is called here, which is why a null for it fails during
            // construction despite having no explicit check.
            _variableReferenceService = showViewServices.GetVariableReferenceService();
            _onlineDebuggingService = new OnlineDebuggingService();
            // This presenter fills two parameters of the panel presenter, beside the scroll
            // service over the view.
            _variablesPanelPresenter = new VariablesListPresenter(new ScrollingDrawingViewService(this._view), this, this);
            _initializeElementService = new InitializeElementService(drawingDocumentRepo);
            _deviceTargetRepo = targetRepository;
            _deviceSettingsPresenterFactory = deviceSettingsPresenterFactory;
            _showViewServices = showViewServices;
            _sessionConfiguration = new SessionConfiguration(this._view);
            _showVariablesManager = showViewServices.GetShowVariablesManagerService();
            _deviceModuleTargetRepository = deviceExtensionTargetRepo;
            _compilationTaskLauncher = compilationTaskLauncher;
            _selectDeviceService = selectDeviceService;
            _eventAggregator = eventAggregator;
            _projectSimulationVariableRepo = simulationVariableRepo;
            _clipboardTool = clipboardTool;
            _utilitiesPacketRepository = utilitiesPacketRepository ?? throw new ArgumentNullException("utilitiesPacketRepository");
            _readDevicePacketFile = readZipFileService;
            _runProgramBuilderFile = runProgramBuilderFile;
            _debuggingTransportFactory = debuggingTransportFactory;
            _taskDelayService = taskDelayService ?? throw new ArgumentNullException("taskDelayService");
            _toolbarButtonsFromOtherContexts = toolbarButtonsFromOtherContexts;
            _statusPanelIndicatorsPresenter = statusPanelIndicatorsPresenter;
            _stContextProcessor = stContextProcessor;
            // CompilerFactoryProvider receives _mapVersions while the list is still empty; the
            // AddRange below adds to that same list object.
            _compilerFactoryResolver = new CompilerFactoryProvider(
                _mappingParameterRepository,
                stFunctionRepo,
                projectSettingsModelRepository,
                containerTemplateRepository,
                descriptionItemRepository,
                drawingDocumentRepo,
                _mapVersions);
            // The versions of the firmwares that the program writes: the map beside the program,
            // then the firmwares the registry names.
            _mapVersions.AddRange(new LoadDeviceVersionMapService().Load());

            _devicesPasswordRepository = devicesPasswordRepo;
            _showStartOnlineDebugView = showStartOnlineDebugView;
            _stFunctionBlockRepo = stFunctionBlockRepo;
            _functionMetaDataRepo = functionMetaDataRepo;
            _functionBlockMetaDataRepo = functionBlockMetaDataRepo;
            _showComponentManager = showComponentManager;
            _readFromFileService = readFromFileService;
            _loadOnlineComponentsToLocalLibrary = loadOnlineComponentsToLocalLibrary;
            _metaDataReadersChain = metaDataReadersChain;
            _variableUniqueIdModificatorRepository = variableUniqueIdModificatorRepository;
            // Reads _devicesPasswordRepository, so it must stay after the assignment above; placed
            // any earlier, the service would get null.
            _pollDeviceService = new PollDeviceService(
                new RememberDeviceAsPasswordProtectedService(_devicesPasswordRepository),
                new DeviceDiscoveryTask(),
                _view);
            // Reads _view, _mappingParameterRepository, _projectSettingsModelRepo,
            // _variableUniqueIdModificatorRepository and _descriptionItemSerializer, all of them
            // assigned earlier in the body.
            _externalBuildingEnvironmentFactory = new ExternalBuildingEnvironmentFactory(
                    _view,
                    _mappingParameterRepository,
                    _projectSettingsModelRepo,
                    descriptionItemRepository,
                    containerTemplateRepository,
                    runProgramBuilderFile,
                    _variableUniqueIdModificatorRepository,
                    _descriptionItemSerializer);
            _stFunctionRepo = stFunctionRepo;
            // Built from both the current and the obsolete device target repository.
            _deployMainDeviceTarget = new DeployMainDeviceTargetService(targetRepository, obsoleteDeviceTargetRepo);
            _containerTemplateRepository = containerTemplateRepository;
            _descriptionItemRepository = descriptionItemRepository;
            _drawingDocumentRepo = drawingDocumentRepo;

            // A hyperlink clicked in a status panel message is handled by a
            // ScrollToElementCommandProcessor built around this presenter and a
            // SelectVariableInTableCommandProcessor on the project settings repository.
            _hyperLinkClickedEventHandler = new StatusPanelMessageHyperLinkClickedEventHandler(
                new ScrollToElementCommandProcessor(
                    this,
                    new SelectVariableInTableCommandProcessor(projectSettingsModelRepository, null)));

            _deviceTemplateRepository = deviceTemplateRepository;
            _showComponentManagerService = showComponentManagerService;
            _standardFunctionBlockRepo = standardFunctionBlockRepo;
            _initializeLocalLibraryService = initializeLocalLibraryService;
            _onlineProxy = onlineProxy;
            _onlineComponentDeserializer = onlineComponentDeserializer;
            _importComponentsToLocalLibrary = importComponentsToLocalLibrary;
            _showSelectFirmwareForm = showSelectFirmwareForm;
            _createNewProjectService = createNewProjectService;
            _exportComponentsFromLocalLibraryService = exportComponentsFromLocalLibraryService;
            _importComponentToProjectService = importComponentToProjectService;
            _variableUniqueIdModificatorSerializer = variableUniqueIdModificatorSerializer;
            _timeSource = timeSource;
            _stComponentSimulator = stComponentSimulator;
            _updateStComponentOnSchemeService = updateStComponentOnSchemeService;
            _copyFileService = copyFileService;
            _loadFileService = loadFileService;
            _readFileFromServerService = readFileFromServerService;
            _removeComponentsService = removeComponentsService;
            _analytics = analytics;
            _displayComponentDataService = displayComponentDataService;
            _componentsStatusSynchronizer = componentsStatusSynchronizer;
            _projectPropertyPageFactory = new ProjectPropertyPageFactory();
            _programKeyReader = programKeyReader;
            // An as cast gives null when the repository does not implement the serializer
            // interface, and that null is what the export service receives.
            _exportStComponentsToClipboardService = new ExportStProgramElementToClipboardService(
                    _stContextProcessor,
                    _stFunctionRepo as IFunctionSerializer,
                    _stFunctionBlockRepo as IFunctionBlockSerializer);
            _simulationParametersRepository = simulationParametersRepository;
            _scpConnection = scpConnection;
            _targetPlatformRulesFactory = targetPlatformRulesFactory;
            _parametersFromContainersMatchingRepository = parametersFromContainersMatchingRepository;
            _showVariableReferencesToRemoveService = showVariableReferencesToRemoveService;
            _targetPathProvider = targetPathProvider;
            _deviceInformationReaderServiceFactory = deviceInformationReaderServiceFactory;

            // The simulation services are built from _timeSource, _compilationTaskLauncher,
            // _stContextProcessor and _simulationParametersRepository, so they follow the lines
            // that assign those fields.
            _enableSimulationModeService = new EnableSimulationModeService(_timeSource, _compilationTaskLauncher, _simulationParametersRepository);
            _startRuntimeModeService = new ApplicationLayer.ST.Simulation.StartRuntimeModeService();
            // GetSimulatorDateTimeProvider is called once here and its result is passed to the
            // step service; the step and reset services also receive this presenter.
            _runSimulationStepService = new RunSimulationStepService(_timeSource, this._view.GetSimulatorDateTimeProvider(), _stContextProcessor, this, _simulationParametersRepository);
            _pauseSimulationService = new PauseSimulationService(_simulationParametersRepository);
            _resetSimulationService = new ApplicationLayer.ST.Simulation.ResetSimulationService(_timeSource, _stContextProcessor, this, _simulationParametersRepository);
            _disableSimulationModeService = new DisableSimulationModeService(_simulationParametersRepository);
            // Receives the parameters, which are the same objects already stored in
            // _eventAggregator and _simulationParametersRepository.
            _documentClosedHandler = new DocumentClosedEventHandler(eventAggregator, simulationParametersRepository);
            _selectSimulationVariableService = new SelectSimulationVariableService(this, new TablePagesFactoryFromWatchList(this, _projectSettingsModelRepo));
            _loadInformationMessageFromServerService = loadInformationMessageFromServerService;
            _informationMessageTranslator = informationMessageTranslator;

            _mainFormState = new DefaultMainFormState
            (
                stContextProcessor
            );

            // The delegate in the view's event refers to this presenter, so the view keeps it
            // reachable while the subscription lasts.
            view.CalibratingDevice += OnCalibratingDevice;
            _filterInformationMessagesService = filterInformationMessagesService;
            _packagePathProvider = packagePathProvider ?? throw new ArgumentNullException(nameof(packagePathProvider));
            _truncateNameToMaxLengthService = truncateNameToMaxLengthService ?? throw new ArgumentNullException(nameof(truncateNameToMaxLengthService));
        }

        public event EventHandler UpdatesStatusPanelShowing;

        public event EventHandler<uint> SimulatorTimeCycleChanged;

        /// <summary>
        /// Raised by AddNewTabByStCodeElement with the new tab, after that tab has been added to
        /// the document manager.
        /// </summary>
        public event EventHandler<NUIDocument> DocumentAdded;

        /// <summary>
        /// The WatchPanelVisible setter raises it, and only when the new value differs from the
        /// previous one.
        /// </summary>
        public event EventHandler WatchPanelVisibleChanged;

        public event EventHandler ProjectDeviceDescriptionChanged;

        /// <summary>
        /// Set from the command line: updates and banners are then read from the test addresses.
        /// </summary>
        public bool IsTestUpdate { get; set; }

        /// <summary>
        /// TryLoadInformationMessage passes this to GetAddressOfUpdates to choose the address of
        /// the server messages; CheckUpdates uses IsTestUpdate for the same choice.
        /// </summary>
        public bool IsTestBanners { get; set; }

        /// <summary>
        /// The program works without a device: the device is neither polled nor connected.
        /// </summary>
        public bool IsOfflineMode { get; set; }

        /// <summary>
        /// A program or firmware is being written to the device.
        /// </summary>
        internal bool IsProgramming => _isProgramming;

        internal bool IsExecutingSimulatorStep => _isExecutingSimulatorStep;

        public IDeviceParameterFactory DeviceParameterFactory => _deviceParameterFactory;

        public IMainFrameFacade MainFrameFacade => _mainFrameFacade;

        /// <summary>
        /// The scheduler that the continuations of the update checks and of opening files run on;
        /// the factory sets the one of the main window's thread.
        /// </summary>
        public TaskScheduler CurrentTaskScheduler
        {
            get => _currentTaskScheduler;
            set => _currentTaskScheduler = value;
        }

        /// <summary>
        /// The view of the active document tab, or null once that document is closed.
        /// </summary>
        public IDocumentContainer CurrentDocumentView { get; private set; }

        /// <summary>
        /// The visualization module loaded for the project, or null while none is loaded.
        /// </summary>
        public IModuleVisualization VisualizationModule => _moduleVisualization;

        /// <summary>
        /// Rebuilds the project settings models of the device; it runs after a project is created
        /// or read.
        /// </summary>
        public ICommand DeviceOptionsCreateCommand { get; }

        internal ProgramRelayFBD.InfrastructureLayer.Adapters.VariableListPanel.VariablesListPresenter VariablesPanelPresenter => _variablesPanelPresenter;

        /// <summary>
        /// The window tells of a change through WatchPanelVisibleChanged.
        /// </summary>
        public bool WatchPanelVisible
        {
            get => _watchPanelVisible;
            set
            {
                // Assigning the current value again returns here, so setting true while already
                // true raises nothing, while going from true to false stores false and raises the
                // event once.
                if (_watchPanelVisible == value)
                    return;

                _watchPanelVisible = value;
                FireWatchPanelVisibleChanged();
            }
        }

        /// <summary>
        /// The scheme documents of the project; the project document comes first.
        /// </summary>
        public IEnumerable<DrawingDocument> GetSchemeDocuments()
        {
            // The list object itself is returned, not a copy; enumerating it while documents are
            // added or removed throws the InvalidOperationException of List<T>.
            return _schemeDocuments;
        }

        /// <summary>
        /// Null throws ArgumentNullException, and a document already present by Equals is skipped,
        /// so adding the same document twice leaves one entry.
        /// </summary>
        public void AddDocumentToSchemeCollection(DrawingDocument document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            if (!_schemeDocuments.Contains(document))
                _schemeDocuments.Add(document);
        }

        public void ClearSchemeDocumentCollection()
        {
            _schemeDocuments.Clear();
        }

        /// <summary>
        /// Returns false when the document is not in the collection; null also gives false, because
        /// AddDocumentToSchemeCollection never lets null in.
        /// </summary>
        public bool RemoveDocumentFromSchemeCollection(DrawingDocument document)
        {
            return _schemeDocuments.Remove(document);
        }

        /// <summary>
        /// A new UpdateDocumentTabService over the dock manager's document manager is created on
        /// each call.
        /// </summary>
        public void UpdateTitleDocument(IDocument doc)
        {
            new UpdateDocumentTabService(_view.DockManager.DocumentManager).UpdateDocumentTab(doc);
        }

        /// <summary>
        /// Opens the editor of an ST function or function block on a tab of its own; the tab keeps
        /// the undo history of that code element.
        /// </summary>
        public void AddNewTabByStCodeElement(Guid codeElementId, System.Windows.UIElement control, string title)
        {
            // Only control is checked; a null title is passed on as given.
            if (control == null)
                throw new ArgumentNullException(nameof(control));

            // The tab is keyed by codeElementId through this document, which
            // GetTabByCalledProgramElementId later matches; no search for a tab already open for
            // the id is made before adding.
            var document = new ST.Document(codeElementId, new HistoryService(codeElementId, _stContextProcessor));
            var tab = new NUIDocument(title, new StEditorTab(this, control, document));
            _view.DockManager.DocumentManager.AddDocument(tab);
            // DocumentAdded fires after AddDocument, so its handlers find the tab already in the
            // document manager.
            FireDocumentAdded(tab);
        }

        public void RemoveTabByStCodeElementId(Guid codeElementId)
        {
            // A missing tab is ignored, so closing the editor of an element that is not open does
            // nothing.
            var tab = GetTabByCalledProgramElementId(codeElementId);
            if (tab != null)
                _view.DockManager.DocumentManager.RemoveDocument(tab);
        }

        public void UpdateTitleDocumentByCalledProgramElementId(Guid calledProgramElementId, string newTitle)
        {
            // Without an open tab the new title is dropped; a tab opened later for the element
            // takes whatever title its caller passes.
            var tab = GetTabByCalledProgramElementId(calledProgramElementId);
            if (tab != null)
                tab.Text = newTitle;
        }

        /// <summary>
        /// The tab of the editor of the ST function or function block, or null while it is not
        /// open.
        /// </summary>
        public NUIDocument GetTabByCalledProgramElementId(Guid calledProgramElementId)
        {
            // Considers only tabs whose client is an ST.EditorAdapter and casts that editor's
            // Document to ST.Document, a cast that throws InvalidCastException for any other
            // document type. The first tab with a matching CodeElementId is returned.
            return _view.DockManager.DocumentManager.Documents.FirstOrDefault(tab =>
                tab.Client is ST.EditorAdapter editor && ((ST.Document)editor.Document).CodeElementId == calledProgramElementId);
        }

        public IDocument GetCalledProgramElementDocumentById(Guid calledProgramElementId)
        {
            // Null when no tab is open for the id or when the tab's client is not an
            // EditorAdapter.
            return (GetTabByCalledProgramElementId(calledProgramElementId)?.Client as ST.EditorAdapter)?.Document;
        }

        /// <summary>
        /// The editor was switched to simulation by the ST context; its tab is brought to the
        /// front and simulates its function or function block.
        /// </summary>
        public void SwitchTabToSimulationModeByCalledProgramElementId(Guid calledProgramElementId)
        {
            (ActivateTabByCalledProgramElementId(calledProgramElementId)?.Client as IViewSimulation)?.EnableModeSimulatorAsync(_view);
        }

        /// <summary>
        /// Activates the tab whose main view shows the document.
        /// </summary>
        public void ActivateTabByDocumentId(Guid documentUid)
        {
            // A tab matches when any one of its views shows the document. A client that is not an
            // IViewPanel yields null, which == true turns into false, and views with a null
            // Document are passed over by the ?. operator.
            var tab = _view.DockManager.DocumentManager.Documents.FirstOrDefault(item =>
                (item.Client as IViewPanel)?.GetAllViews().Any(view => view.Document?.UniqueId == documentUid) == true);
            if (tab != null)
                _view.DockManager.DocumentManager.ActiveDocument = tab;
        }

        /// <summary>
        /// Returns the activated tab, or null when the editor of the element is not open.
        /// </summary>
        public NUIDocument ActivateTabByCalledProgramElementId(Guid calledProgramElementId)
        {
            // The tab comes from GetTabByCalledProgramElementId, so the first matching tab is the
            // one activated.
            var tab = GetTabByCalledProgramElementId(calledProgramElementId);
            if (tab != null)
                _view.DockManager.DocumentManager.ActiveDocument = tab;
            return tab;
        }

        public void UpdateFunctionElementsDescription(string description, Guid functionGuid)
        {
            // The update service is called once per document in _schemeDocuments, so documents
            // outside that collection keep the old description.
            foreach (var document in _schemeDocuments)
                _updateStComponentOnSchemeService.UpdateFunctionElementsDescriptionBy(functionGuid, description, document);
        }

        public void UpdateFunctionBlockElementsDescription(string description, Guid functionBlockGuid)
        {
            // Same walk as for functions, using the function block update instead.
            foreach (var document in _schemeDocuments)
                _updateStComponentOnSchemeService.UpdateFunctionBlockElementsDescriptionBy(functionBlockGuid, description, document);
        }

        internal void RefreshPropertiesPanel() => _view.RefreshPropertiesPanel();

        /// <summary>
        /// Runs changeProjectPlatformService.Change(this) through the progress form, then refreshes
        /// the properties panel. Only AggregateException is caught, so an exception of another type
        /// reaches the caller. TaskCanceledException derives from OperationCanceledException, so a
        /// cancelled task also counts as a cancellation.
        /// </summary>
        internal async Task ChangeTargetPlatform(IChangeTargetPlatformService changeProjectPlatformService)
        {
            // The change asks for the device and shows its messages itself, so it runs on the
            // window's thread; the progress is shown while the project is rebuilt for the device.
            var progressViewModel = new ProgramRelayFBD.Presenters.ProgressViewModel { IsMarqueStyle = true };
            try
            {
                await _showProgressForm.Show(progressViewModel, Brand.Current.AppTitle,
                    () => changeProjectPlatformService.Change(this)).WithAggregatedExceptions();

                // The properties panel may still show an element of the former device.
                _view.RefreshPropertiesPanel();
            }
            catch (AggregateException e)
            {
                // A change that the user cancelled leaves the project as it was and is not an
                // error. Every other failure shows the whole chain of messages.
                if (e.Flatten().GetBaseException() is OperationCanceledException)
                {
                    return;
                }
                // GetBaseException on the flattened aggregate yields the single error inside. For
                // example, an IOException wrapped in two aggregates is shown as the IOException
                // itself, while a flattened aggregate holding several errors is shown as that
                // aggregate.
                ShowErrorMessageWithDetails(e.Flatten().GetBaseException());
            }
        }

        #region IDocumentsHead

        /// <summary>
        /// Walks every tab: clients that are view panels, all views of each panel, and the drawing
        /// documents those views show. Distinct keeps a document shown by several views only once,
        /// and the Where removes the types that ProjectDocumentTypeSpecification accepts. The query
        /// is deferred, so each enumeration sees the tabs open at that moment.
        /// </summary>
        private IEnumerable<NDrawingDocument> GetNDrawingDocumentsExceptProject()
        {
            return _view.DockManager.DocumentManager.Documents
                .Select(item => item.Client)
                .OfType<IViewPanel>()
                .SelectMany(item => item.GetAllViews())
                .Select(item => item.Document)
                .OfType<NDrawingDocument>()
                .Distinct()
                .Where(item => !(ProjectDocumentTypeSpecification.Instance.IsSatisfied(item.GetType())));
        }
        #endregion

        #region IManagersToVariablePanel
        /// <summary>
        /// The variables panel works with this manager until ResetManagersToVariablePanel clears
        /// it.
        /// </summary>
        public void SetManagersToVariablePanel(IVariableManager variableManager)
        {
            _variablesPanelPresenter.SetManager(variableManager);
        }

        public void ResetManagersToVariablePanel()
        {
            _variablesPanelPresenter.ClearManager();
        }
        #endregion

        #region IDebugSessionHead

        /// <summary>
        /// Returns the one view model made in the constructor, so every caller edits the same
        /// settings.
        /// </summary>
        internal DebuggingSettingsViewModel GetDebugSettingsViewModel() => _debuggingSettings;
        #endregion

        /// <summary>
        /// Reads _currentDeviceDescription on each call, so the result follows the project's device
        /// at that moment.
        /// </summary>
        internal IEnumerable<IDeviceTarget> GetDeviceExtensionTargets() => _deviceModuleTargetRepository.GetCompatibleTargets(_currentDeviceDescription);


        /// <summary>
        /// BeforeRemovingElements gets the selection first, then one Nevron batch deletes the
        /// selected nodes. When CanDelete reports false, the method returns with nothing removed
        /// and no error. Only a delete that runs and fails throws InvalidOperationException
        /// carrying the error log.
        /// </summary>
        internal void RemoveSelectedElementsFromView(DrawingView view)
        {
            var selectedNodes = view.Selection.Nodes;
            view.BeforeRemovingElements(selectedNodes);
            // The batch reads Selection.Nodes again after BeforeRemovingElements, so it may differ
            // from selectedNodes if that call changed the selection.
            NBatchDelete nbatchDelete = new NBatchDelete(view.Document, view.Selection.Nodes);
            if(!nbatchDelete.CanDelete(false))
            {
                return;
            }
            NTransactionResult ntransactionResult;
            // The result is kept in a variable so that the error log of a failed delete is still
            // available for the throw below.
            if((ntransactionResult = nbatchDelete.Delete(false)).Succeeded)
            {
                return;
            }
            throw new InvalidOperationException(ntransactionResult.ErrorLog.ToString());
        }

        /// <summary>
        /// Проверяет обновления на сайте.
        /// </summary>
        internal async Task CheckUpdates(ProgramRelayFBD.PresentationLayer.Form1 mainForm)
        {
            // Two checks run one after the other: NewRelease/ compared with IsLessByMajorMinor,
            // then the folder named by GetMajorMinorVersion() compared with IsLessByBuildRevision.
            // IsTestUpdate picks the regular or the test base address.
            var baseUpdateAddress = Brand.Current.GetAddressOfUpdates(IsTestUpdate);

            // The version of the running assembly is what both server versions are compared
            // against.
            var assembleVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            try
            {
                // Registry.GetValue returns the default "True" when the value is absent and null
                // when the key is absent, and the ?? covers that null. A string other than True or
                // False makes bool.Parse throw FormatException, and a non-string value fails the
                // cast; both land in the outer catch.
                bool isCheckUpdates = bool.Parse((string)Microsoft.Win32.Registry.GetValue(NativeMethods.KeyUserData, "IsUpdates", bool.TrueString) ?? bool.TrueString);

                // With the registry value False, the method returns before any request is made.
                if(!isCheckUpdates)
                {
                    return;
                }

                // On Windows, Path.Combine inserts a backslash unless the base address already
                // ends with a separator; a base ending in '/' is followed directly by NewRelease/.
                string newReleaseAddress = Path.Combine(baseUpdateAddress, @"NewRelease/");

                // Awaiting ContinueWith awaits the continuation, so the second check begins only
                // once this one is done; the continuation runs on _currentTaskScheduler.
                await CheckApplicationNewVersionAsync(newReleaseAddress).ContinueWith(
                    task =>
                    {
                        try
                        {
                            // Result throws AggregateException when the check faulted or was
                            // cancelled, which sends control to the catch.
                            var newVersion = task.Result;

                            // The release is offered only when the running version is less than
                            // the server's by IsLessByMajorMinor.
                            if(assembleVersion.IsLessByMajorMinor(newVersion))
                            {
                                ShowNewReleaseMessage(newVersion, newReleaseAddress, mainForm);
                            }
                        }
                        catch(AggregateException ex)
                        {
                            // Handle marks web and HTTP errors as handled. Any other inner
                            // exception makes Handle throw a new AggregateException of those, and
                            // the message line is skipped. The continuation then faults, and its
                            // await sends the error to the outer catch, skipping the critical
                            // check.
                            ex.Flatten().Handle(item => item is System.Net.WebException || item is System.Net.Http.HttpRequestException);
                            _view.SetExclamationMessage(ProgramRelayFBD.Properties.Resources.NotConnectedWithServerNewReleases);

                            return;
                        }
                    },
                    _currentTaskScheduler
                    );

                // The folder is named by GetMajorMinorVersion() plus '/', and is joined to the
                // base address in the same way as NewRelease/.
                string criticalUpdateAddress = Path.Combine(baseUpdateAddress, $@"{GetMajorMinorVersion()}/");
                await CheckApplicationNewVersionAsync(criticalUpdateAddress).ContinueWith(
                    task =>
                    {
                        try
                        {
                            var newVersion = task.Result;

                            // This check compares with IsLessByBuildRevision, unlike the
                            // major-minor comparison of the first one.
                            if(assembleVersion.IsLessByBuildRevision(newVersion))
                            {
                                ShowCriticalUpdateMessage(newVersion, criticalUpdateAddress, mainForm);
                            }
                        }
                        catch(AggregateException ex)
                        {
                            // A web or HTTP failure here only sets the exclamation message. Other
                            // errors reach the outer catch through the faulted continuation, which
                            // is the last step of the method anyway.
                            ex.Flatten().Handle(item => item is System.Net.WebException || item is System.Net.Http.HttpRequestException);
                            _view.SetExclamationMessage(ProgramRelayFBD.Properties.Resources.NotConnectedWithServerCriticalReleases);
                        }
                    },
                    _currentTaskScheduler);
            }
            catch(Exception e)
            {
                // Receives the registry and parse errors and any unhandled continuation error;
                // GetBaseException shows the message of the single error when one is wrapped.
                Jalmenex.MessageBox.MessageBoxEx.Show(e.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, _view.Window);
            }
        }

        internal async Task TryLoadInformationMessage(IFormView mainForm)
        {
            // IsTestBanners picks the address; a failure to load is not caught and reaches the
            // caller.
            var informationMessageItemDtos = await _loadInformationMessageFromServerService.Load(Brand.Current.GetAddressOfUpdates(IsTestBanners));

            // Select is deferred, so each item is translated while Filter enumerates the sequence.
            var informationMessages = informationMessageItemDtos
                .Select(item => _informationMessageTranslator.To(item));

            // ToList enumerates once, so Any and the popup use the same filtered list.
            var filtered = (await _filterInformationMessagesService.Filter(informationMessages))
                .ToList();

            // The popup opens only when at least one message remains after filtering.
            if(filtered.Any())
            {
                mainForm.PopupNotifyService.ShowInformationMessages(filtered);
            }
        }

        internal void ShowPluginManager()
        {
            _pluginManager.ShowDialog();
        }

        /// <summary>
        /// The settings of the project's devices in the given view, which reads and writes the
        /// parameters of the connected device.
        /// </summary>
        internal void ShowDeviceSettings(DeviceSettingsView view, IFormView mainForm, IShowProgressForm showProgressForm)
        {
            // The settings presenter is disposed when the method ends, after the module loop below
            // has used it; it talks to the device through a ModbusParameterCommunication on
            // mainForm.Device.
            using var presenter = _deviceSettingsPresenterFactory.Create(mainForm, showProgressForm, new ModbusParameterCommunication(mainForm.Device), _eventAggregator);
            view.ShowDialog(presenter, mainForm.Window);
            // Returns here when nothing changed in the dialog, so neither the project nor its
            // extension modules are touched; a change in a root container or in any model info
            // marks the project modified.
            if (!presenter.IsRootContainersModified() && !presenter.GetAllModelInfos().Any(item => item.IsModified))
            {
                return;
            }
            // Marking the project modified comes before the module sync, so the mark stays even
            // when placing a module's elements fails below.
            SetModifiedProject();

            // The extension modules of the tree become those of the project: a module added there
            // puts its inputs and outputs on the scheme, or shows why it cannot; one removed there
            // has already taken its own away.
            var modules = presenter.GetAllModelInfos().OfType<IDeviceModuleModelInfo>().ToList();
            // Both loops compare by Equals, and ToList copies each difference before the
            // repository is changed, so no loop enumerates a sequence it alters. Example: with
            // repository {A, B} and dialog {B, C}, this loop removes A, the next adds C and builds
            // its elements, and B stays as it is.
            foreach (var module in _projectSettingsModelRepo.GetDeviceExtensionModels().Except(modules).ToList())
            {
                _projectSettingsModelRepo.Remove(module);
            }
            // GetDeviceExtensionModels is read again here, after the removals above.
            foreach (var module in modules.Except(_projectSettingsModelRepo.GetDeviceExtensionModels()).ToList())
            {
                // Add comes before AddDeviceModuleElements, so the module is already in the
                // repository while its elements are placed.
                _projectSettingsModelRepo.Add(module);
                try
                {
                    // A failure to place the module's elements is shown and the loop moves on to
                    // the next module; the module stays in the repository, since it was added
                    // before the try.
                    presenter.AddDeviceModuleElements(module);
                }
                catch (Exception exception)
                {
                    ShowErrorMessageWithDetails(exception);
                }
            }
        }

        /// <summary>
        /// The firmware version that the version map holds for the loader version; null when the
        /// map has none.
        /// </summary>
        internal VersionSchema GetVersionScheme(ushort loaderDeviceVersion)
        {
            // _mapVersions was filled in the constructor from LoadDeviceVersionMapService.
            return _mapVersions.GetVersionScheme(loaderDeviceVersion);
        }

        /// <summary>
        /// The key file that protects the program of the project; null without a project.
        /// </summary>
        internal string GetProgramKeyFileName()
        {
            // Without a project document, the ?. operator gives null instead of throwing.
            return _view.GetProjectDocument()?.ProtectKeyFileName;
        }

        /// <summary>
        /// The file of the open project; null when no project is open or it was never saved.
        /// </summary>
        internal string GetProjectFileName()
        {
            // The as cast gives null for a project of any other type, and ?. passes that null on.
            return (_view.Project as DomainLayer.Project.OpenedOrCreatedProject)?.FileName;
        }

        /// <summary>
        /// Moves the project to another device of its family, which the user picks.
        /// </summary>
        internal Task ChangeTargetPlatform()
        {
            // A new ChangeProjectPlatformService is created on each call; all the handling lies in
            // the overload that takes the service.
            return ChangeTargetPlatform(new ChangeProjectPlatformService());
        }

        /// <summary>
        /// The tooltip of the panel of the simulated time tells the simulated date and time.
        /// </summary>
        internal void SimulatorTimePopupToolTip(System.Drawing.Point location)
        {
            // The simulated date and time, formatted with the current culture, go to the view's
            // status message.
            _view.SetStatusMessage(_view.GetSimulatorDateTimeProvider().GetCurrentDateTime().ToString(System.Globalization.CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// The -info switch of the command line: the logs start anew, and the program writes what it
        /// is and where it keeps its files into the info file of the logs folder.
        /// </summary>
        internal Task OpenFileCommandArgAsync(IWriteToFileService writeToFileService, CleanLogFilesService cleanLogFilesService)
        {
            // Logs are cleaned synchronously, before the write task is even started; the returned
            // task covers only the write.
            cleanLogFilesService.CleanLogs();
            // Three lines: the application title with the running assembly's version, then the
            // logs folder, then the project keys folder.
            var lines = new[]
            {
                $"{Brand.Current.AppTitle} {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version}",
                JalmenexLogicFolderPath.LogsPath,
                Brand.Current.ProjectKeysPath
            };
            // Written as info.log inside the same logs folder that the second line names.
            return writeToFileService.WriteAsync(lines, Path.Combine(JalmenexLogicFolderPath.LogsPath, "info.log"));
        }
    }
}

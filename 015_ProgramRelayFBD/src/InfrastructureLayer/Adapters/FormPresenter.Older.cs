/*
 * Builds the presenter of the form view from its many injected services and carries a first group
 * of window operations on it. The constructor stores those services and rejects a null for a few
 * of them. It also assembles the helpers that combine several services, such as the compiler
 * factory, the simulation mode services and the status-panel hyperlink handler, and every later
 * method reads these fields. The remaining methods work through the view and its dock manager:
 * they change the target platform, list the drawing documents of the open tabs, and delete the
 * selected scheme elements. They also ask the update server for newer releases and for information
 * messages. CheckUpdates runs its two server checks one after the other, and the continuations of
 * both run on the scheduler held in _currentTaskScheduler.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ControlLibrary;
using CommandProcessor;
using DomainTemplates;
using ProgramRelayFBD.PresentationLayer;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.ApplicationLayer.ST;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed partial class FormPresenter : MVP.BasePresenter<IFormView>, IConfigurationParameters, IPipeCommands,
        INotifyPropertyChanged, ISelectVariableService, IProjectSettingsFacade, IDeviceDescriptor, INetworkDevicesInfo, IProjectModifier, IShowingMessage,
        IMacroesLoader, IMainPresenter, ISchemeDocumentCollection, ISimulationController, IElementEditorPresenter, DomainTemplates.IDomainEventHandler<DeviceTargetWasDeployedEvent>,
        ILoadVisualizationModuleService
    {
        /// <summary>
        /// CompilerFactoryProvider receives this list object in the constructor, so the provider
        /// and the presenter refer to one and the same list.
        /// </summary>
        private readonly List<VersionSchema> _mapVersions = new();
        /// <summary>
        /// Read while the field initializers run, before the constructor body, so it holds the
        /// synchronization context of the thread that creates the presenter, or null when that
        /// thread has none; the nullable type allows for that null.
        /// </summary>
        private readonly SynchronizationContext? _syncContext = SynchronizationContext.Current;

        /// <summary>
        /// Only view, serializationPresenter, parameterFactory, visualizationModuleLoader,
        /// utilitiesPacketRepository, taskDelayService, packagePathProvider and
        /// truncateNameToMaxLengthService are rejected when null; every other service is stored as
        /// given. showViewServices is called during construction, so a null there fails with
        /// NullReferenceException. Several helpers are built from fields assigned earlier in the
        /// body, so the order of the assignments matters whenever lines are moved.
        /// </summary>
        public FormPresenter(IFormView view, SerializationPresenter serializationPresenter
            , AddOns.AddOnsInstallerFacade factoryFacade, IDeviceParameterFactory parameterFactory,
            IMainFrameFacade mainFrameFacade, IPluginManagerDialog pluginManager
            , IDeviceTargetRepository targetRepository, DomainLayer.DeviceTargets.IObsoleteDeviceTargetRepository obsoleteDeviceTargetRepo
            , IDeviceSettingsPresenterFactory deviceSettingsPresenterFactory, IShowViewServices showViewServices
            , ITaskLauncher compilationTaskLauncher
            , ISelectDeviceService selectDeviceService, IEventAggregator eventAggregator
            , ApplicationLayer.Simulation.IToolbarCommandCollection toolbarButtonsFromOtherContexts,
            StatusPanelIndicatorsPresenter statusPanelIndicatorsPresenter, ICommandProcessor stContextProcessor, IFunctionRepository stFunctionRepo
            , IMappingParameterRepository mappingParameterRepository, IProjectSettingsModelRepository projectSettingsModelRepository,
            IDeviceExtensionTargetRepository deviceExtensionTargetRepo, IContainerTemplateRepository containerTemplateRepository, IDescriptionItemRepository descriptionItemRepository,
            IDrawingDocumentRepository drawingDocumentRepo, IShowProgrammingViewService showProgrammingViewService, IVisualizationModuleLoader visualizationModuleLoader
            , ISimulationVariableRepository simulationVariableRepo, IClipboardTool clipboardTool
            , IUtilitiesPacketRepository utilitiesPacketRepository
            , ContainersVer2.IReadDevicePacketFileService readZipFileService
            , ITaskDelayService taskDelayService 
            , ApplicationLayer.ContainersVer2.Builder.IRunProgramBuilderFile runProgramBuilderFile
            , IDebuggingTransportFactory debuggingTransportFactory
            , IDevicesPasswordRepository devicesPasswordRepo
            , OnlineDebugging.IShowStartOnlineDebugView showStartOnlineDebugView
            , IFunctionBlockRepository stFunctionBlockRepo
            , IFunctionMetaDataRepository functionMetaDataRepo
            , IFunctionBlockMetaDataRepository functionBlockMetaDataRepo
            , OnlineResources.IShowComponentManager showComponentManager
            , IReadFromFileService readFromFileService
            , ApplicationLayer.OnlineResources.ILoadOnlineComponentsToLocalLibraryService loadOnlineComponentsToLocalLibrary
            , Jalmenex.ExternalInterfaces.Interfaces.IMetaDataReader metaDataReadersChain
            , OnlineResources.DeviceTemplateRepository deviceTemplateRepository
            , ApplicationLayer.OnlineResources.ShowComponentManagerService showComponentManagerService
            , ISystemFunctionBlockRepository standardFunctionBlockRepo
            , ApplicationLayer.OnlineResources.IInitializeLocalLibraryService initializeLocalLibraryService
            , ApplicationLayer.OnlineResources.IComponentManagerOnlineProxy onlineProxy
            , ApplicationLayer.OnlineResources.IOnlineComponentDeserializer onlineComponentDeserializer, ApplicationLayer.OnlineResources.IExportComponentsFromLocalLibraryService exportComponentsFromLocalLibraryService
            , ApplicationLayer.OnlineResources.IImportComponentsToLocalLibraryService importComponentsToLocalLibrary
            , IShowSelectFirmwareForm showSelectFirmwareForm
            , ICreateNewProjectService createNewProjectService
            , ICopyFileService copyFileService
            , ApplicationLayer.OnlineResources.ILoadFileService loadFileService
            , ApplicationLayer.Analytics.IAnalyticsFacade analytics
            , ApplicationLayer.OnlineResources.RemoveComponentsService removeComponentsService
            , ApplicationLayer.OnlineResources.DisplayComponentDataService displayComponentDataService
            , ApplicationLayer.OnlineResources.IComponentsStatusSynchronizer componentsStatusSynchronizer
            , ApplicationLayer.OnlineResources.IReadFileFromServerService readFileFromServerService
            , ApplicationLayer.Importing.IImportComponentToProject importComponentToProjectService
            , IVariableUniqueIdModificatorRepository variableUniqueIdModificatorRepository
            , ContainersVer2.Serialization.IVariableUniqueIdModificatorSerializer variableUniqueIdModificatorSerializer
            , ITimeSource timeSource
            , ST.Simulation.StComponentSimulator stComponentSimulator
            , ApplicationLayer.ST.IUpdateStComponentOnSchemeService updateStComponentOnSchemeService
            , ProgramKeyReader programKeyReader
            , Jalmenex.DeviceContainersVer2.Services.DescriptionItemSerializer descriptionItemSerializer
            , ISimulationParametersRepository simulationParametersRepository
            , ITargetPlatformRulesFactory targetPlatformRulesFactory
            , IParametersFromContainersMatchingRepository parametersFromContainersMatchingRepository
            , ApplicationLayer.Interfaces.IShowVariableReferencesToRemoveService showVariableReferencesToRemoveService
            , ApplicationLayer.ContainersVer2.ITargetPathProvider targetPathProvider
            , IDeviceInformationReaderServiceFactory deviceInformationReaderServiceFactory
            , IShowProgressForm showProgressForm
            , ApplicationLayer.OnlineResources.IOnlineBasePathsProvider onlineBasePathsProvider
            , ApplicationLayer.Services.LoadInformationMessageFromServerService loadInformationMessageFromServerService
            , InformationMessageTranslator informationMessageTranslator
            , ApplicationLayer.Services.FilterInformationMessagesService filterInformationMessagesService
            , ApplicationLayer.ContainersVer2.IPackagePathProvider packagePathProvider
            , ApplicationLayer.Interfaces.ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
            : base(view)
        {
            // base(view) has already run when this check fires, so the base constructor receives a
            // null view before the ArgumentNullException is thrown here.
            if (view == null)
                throw new ArgumentNullException(nameof(view));

            _descriptionItemSerializer = descriptionItemSerializer;
            _serializationPresenter = serializationPresenter ?? throw new ArgumentNullException(nameof(serializationPresenter));
            _addOnsInstallerFacade = factoryFacade;
            _mainFrameFacade = mainFrameFacade;
            _pluginManager = pluginManager;
            _deviceParameterFactory = parameterFactory ?? throw new ArgumentNullException(nameof(parameterFactory));
            _projectSettingsModelRepo = projectSettingsModelRepository;
            _showProgrammingViewService = showProgrammingViewService;
            _visualizationModuleLoader = visualizationModuleLoader ?? throw new ArgumentNullException(nameof(visualizationModuleLoader));
            _mappingParameterRepository = mappingParameterRepository;
            // Starts as the default thread-pool scheduler; CheckUpdates schedules its
            // continuations on whatever this field holds when it runs, and the
            // CurrentTaskScheduler setter can replace it.
            _currentTaskScheduler = TaskScheduler.Default;
            _showProgressForm = showProgressForm;
            _onlineBasePathsProvider = onlineBasePathsProvider;

            // The command gets an EmptyModbusParameterCommunication, so it works with no connected
            // device; ShowDeviceSettings instead hands its own presenter a
            // ModbusParameterCommunication on the view's device.
            DeviceOptionsCreateCommand = new ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings.CreateDeviceSettingCommand(
                _view, deviceSettingsPresenterFactory, projectSettingsModelRepository, _showProgressForm, new EmptyModbusParameterCommunication());
            _debuggingSettings = new ApplicationLayer.Simulation.DebuggingSettingsViewModel();
            _schemeDocuments = new List<DrawingDocument>();
            _updatingProgramTaskManager = new TaskManager();


            // Calling showViewServices here is why it must be non-null even though it has no
            // explicit check.
            _variableReferenceService = showViewServices.GetVariableReferenceService();
            _onlineDebuggingService = new ApplicationLayer.OnlineDebugging.OnlineDebuggingService();
            // This presenter fills two of the panel presenter's parameters at once, next to a
            // scroll service over the view.
            _variablesPanelPresenter = new ProgramRelayFBD.InfrastructureLayer.Adapters.VariableListPanel.VariablesListPresenter(new
                ProgramRelayFBD.DomainLayer.Services.ScrollDrawingViewService(_view), this, this);
            _initializeElementService = new InitializeElementService(drawingDocumentRepo);
            _deviceTargetRepo = targetRepository;
            _deviceSettingsPresenterFactory = deviceSettingsPresenterFactory;
            _showViewServices = showViewServices;
            _sessionConfiguration = new SessionConfiguration(_view);
            _showVariablesManager = showViewServices.GetShowVariablesManagerService();
            _deviceModuleTargetRepository = deviceExtensionTargetRepo;

            _compilationTaskLauncher = compilationTaskLauncher;
            _selectDeviceService = selectDeviceService;
            _eventAggregator = eventAggregator;
            _projectSimulationVariableRepo = simulationVariableRepo;
            _clipboardTool = clipboardTool;
            _utilitiesPacketRepository = utilitiesPacketRepository ?? throw new ArgumentNullException(nameof(utilitiesPacketRepository));
            _readDevicePacketFile = readZipFileService;
            _runProgramBuilderFile = runProgramBuilderFile;
            _debuggingTransportFactory = debuggingTransportFactory;
            _taskDelayService = taskDelayService ?? throw new ArgumentNullException(nameof(taskDelayService));

            _toolbarButtonsFromOtherContexts = toolbarButtonsFromOtherContexts;
            _statusPanelIndicatorsPresenter = statusPanelIndicatorsPresenter;
            _stContextProcessor = stContextProcessor;

            // Built from fields and parameters assigned above; _mapVersions goes in as the list
            // object itself.
            _compilerFactoryResolver = new CompilerFactoryProvider(_mappingParameterRepository, stFunctionRepo, projectSettingsModelRepository, containerTemplateRepository, descriptionItemRepository, drawingDocumentRepo, _mapVersions);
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

            // Built from _devicesPasswordRepository, so that field must be set on the line above;
            // moving this statement earlier would hand the service null.
            _pollDeviceService = new PollDeviceService(new RememberDeviceAsPasswordProtectedService(_devicesPasswordRepository), new DeviceDiscoveryTask()
                , _view);

            // Every field it reads, _view, _mappingParameterRepository, _projectSettingsModelRepo,
            // _variableUniqueIdModificatorRepository and _descriptionItemSerializer, is assigned
            // earlier in the body.
            _externalBuildingEnvironmentFactory = new ContainersVer2.ExternalBuildingEnvironmentFactory(_view, _mappingParameterRepository,
                _projectSettingsModelRepo, descriptionItemRepository, containerTemplateRepository, runProgramBuilderFile, _variableUniqueIdModificatorRepository, _descriptionItemSerializer);
            _stFunctionRepo = stFunctionRepo;
            // The deploy service is given both the current and the obsolete device target
            // repository.
            _deployMainDeviceTarget = new DeployMainDeviceTargetService(targetRepository, obsoleteDeviceTargetRepo);
            _containerTemplateRepository = containerTemplateRepository;
            _descriptionItemRepository = descriptionItemRepository;
            _drawingDocumentRepo = drawingDocumentRepo;

            // A hyperlink clicked in a status panel message goes to a
            // ScrollToElementCommandProcessor built around this presenter and a
            // SelectVariableInTableCommandProcessor on the project settings repository.
            _hyperLinkClickedEventHandler = new StatusPanelMessageHyperLinkClickedEventHandler(new ScrollToElementCommandProcessor(this,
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
            _projectPropertyPageFactory = new Details.ProjectPropertyPageFactory();
            _programKeyReader = programKeyReader;
            // Each as cast gives null when the repository does not implement the serializer
            // interface, and the export service then receives that null.
            _exportStComponentsToClipboardService = new ProgramRelayFBD.InfrastructureLayer.Adapters.ST.Exporting.ExportStProgramElementToClipboardService(_stContextProcessor,
                _stFunctionRepo as IFunctionSerializer, _stFunctionBlockRepo as IFunctionBlockSerializer);
            _simulationParametersRepository = simulationParametersRepository;
            _targetPlatformRulesFactory = targetPlatformRulesFactory;
            _parametersFromContainersMatchingRepository = parametersFromContainersMatchingRepository;
            _showVariableReferencesToRemoveService = showVariableReferencesToRemoveService;
            _targetPathProvider = targetPathProvider;
            _deviceInformationReaderServiceFactory = deviceInformationReaderServiceFactory;
            // The simulation services are built from _timeSource, _compilationTaskLauncher,
            // _stContextProcessor and _simulationParametersRepository, so they must come after the
            // lines that assign those fields.
            _enableSimulationModeService = new ApplicationLayer.ST.Simulation.EnableSimulationModeService(_timeSource, _compilationTaskLauncher, _simulationParametersRepository);
            _startRuntimeModeService = new ApplicationLayer.ST.Simulation.StartRuntimeModeService();
            // The simulator date-time provider is fetched from the view once, at construction, and
            // passed in; the run-step and reset services also receive this presenter.
            _runSimulationStepService = new ApplicationLayer.ST.Simulation.RunSimulationStepService(_timeSource, base.View.GetSimulatorDateTimeProvider(), _stContextProcessor, this, _simulationParametersRepository);
            _pauseSimulationService = new ApplicationLayer.ST.Simulation.PauseSimulationService(_simulationParametersRepository);
            _resetSimulationService = new ApplicationLayer.ST.Simulation.ResetSimulationService(_timeSource, _stContextProcessor, this, _simulationParametersRepository);
            _disableSimulationModeService = new ApplicationLayer.ST.Simulation.DisableSimulationModeService(_simulationParametersRepository);
            // Receives the eventAggregator and simulationParametersRepository parameters, the same
            // objects stored in the fields above.
            _documentClosedHandler = new ApplicationLayer.DocumentClosedEventHandler(eventAggregator, simulationParametersRepository);

            _selectSimulationVariableService = new SelectSimulationVariableService(this, new ProgramRelayFBD.InfrastructureLayer.SchemeEditor.TablePagesFactoryFromWatchList(this,
                _projectSettingsModelRepo));

            _loadInformationMessageFromServerService = loadInformationMessageFromServerService;
            _informationMessageTranslator = informationMessageTranslator;
            _filterInformationMessagesService = filterInformationMessagesService;
            // The main form starts in a DefaultMainFormState over the ST command processor.
            _mainFormState = new ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates.DefaultMainFormState(stContextProcessor);
            // The view's event now holds a delegate to this presenter, so the view keeps the
            // presenter reachable for as long as the subscription stays.
            view.CalibratingDevice += OnCalibratingDevice;
            _packagePathProvider = packagePathProvider ?? throw new ArgumentNullException(nameof(packagePathProvider));
            _truncateNameToMaxLengthService = truncateNameToMaxLengthService ?? throw new ArgumentNullException(nameof(truncateNameToMaxLengthService));


        }

        internal void RefreshPropertiesPanel()
        {
            _view.RefreshPropertiesPanel();
        }
        /// <summary>
        /// The service runs the change with a FormDialogService for the window type and returns the
        /// platform whose name the view then shows. The ST context views get the view's
        /// CurrentTargetPlatform only while a DrawingView is the active page; with any other page
        /// active, the method ends once the name is applied. An exception from the service skips
        /// both steps and reaches the caller.
        /// </summary>
        internal async Task ChangeTargetPlatform(IChangeTargetPlatformService changeProjectPlatformService)
        {
            var platform = await changeProjectPlatformService.ChangeTargetPlatform(new FormDialogService(_view.Window.WindowType));
            _view.ApplyPlatformNameToView(platform);

            if (_view.ActiveViewPage is not DrawingView)
                return;


            foreach (var documentView in AllStContextViews())
                documentView.SetPlatform(_view.CurrentTargetPlatform);
        }

        /// <summary>
        /// Walks every tab of the dock manager: clients that are view panels, all views of each
        /// panel, and the drawing documents those views show. Distinct keeps a document that
        /// several views show only once, and the Where drops the types that
        /// ProjectDocumentTypeSpecification accepts. The query is deferred, so each enumeration
        /// reads the tabs open at that moment.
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
                          .Where(item => !ProjectDocumentTypeSpecification.Instance.IsSatisfied(item.GetType()));
        }

        /// <summary>
        /// The panel works with the given manager until ResetManagersToVariablePanel clears it.
        /// </summary>
        public void SetManagersToVariablePanel(IVariableManager variableManager)
        {
            _variablesPanelPresenter.SetManager(variableManager);
        }

        public void ResetManagersToVariablePanel()
        {
            _variablesPanelPresenter.ClearManager();
        }
        internal ApplicationLayer.Simulation.DebuggingSettingsViewModel GetDebugSettingsViewModel()
        {
            return _debuggingSettings;
        }

        /// <summary>
        /// _currentDeviceDescription is read at each call, so the targets follow the device chosen
        /// at that moment.
        /// </summary>
        internal IEnumerable<IDeviceTarget> GetDeviceExtensionTargets()
        {
            return _deviceModuleTargetRepository.GetCompatibleTargets(_currentDeviceDescription);
        }

        /// <summary>
        /// Lets the view act on the selection through BeforeRemovingElements, then deletes the
        /// selected nodes in one Nevron batch. When CanDelete reports false, the method ends with
        /// nothing removed and no error. Only a delete that runs and fails throws
        /// InvalidOperationException, with the batch's error log as its message.
        /// </summary>
        internal void RemoveSelectedElementsFromView(DrawingView view)
        {

            var selectedNodes = view.Selection.Nodes;
            view.BeforeRemovingElements(selectedNodes);
            // The batch takes view.Selection.Nodes afresh at this point instead of reusing
            // selectedNodes, so it deletes whatever the selection holds after
            // BeforeRemovingElements.
            var deleteBatch = new Nevron.Diagram.Batches.NBatchDelete(view.Document, view.Selection.Nodes);
            if (deleteBatch.CanDelete(false))
            {
                var deleteResult = deleteBatch.Delete(false);
                if (!deleteResult.Succeeded)
                {
                    throw new InvalidOperationException(deleteResult.ErrorLog.ToString());
                }
            }
        }

        /// <summary>
        /// Does nothing when the IsUpdates registry value is false. Otherwise it asks the server
        /// twice in turn. The NewRelease folder is compared with IsLessByMajorMinor, then the
        /// folder named by GetMajorMinorVersion() with IsLessByBuildRevision. A web or HTTP failure
        /// in either check shows an exclamation message in the view and lets the method go on. Any
        /// other failure ends in a message box and skips whatever remains.
        /// </summary>
        internal async Task CheckUpdates(Form1 mainForm)
        {
            var baseUpdateAddress = Brand.Current.GetAddressOfUpdates(_isTestUpdate);
            var assembleVersion = Assembly.GetExecutingAssembly().GetName().Version;
            try
            {
                // Registry.GetValue returns the default "True" when the value is absent and null
                // when the key is absent, and the ?? covers that null. A stored string other than
                // True or False makes bool.Parse throw FormatException, and a stored value that is
                // not a string fails the cast; the outer catch receives both.
                if (!bool.Parse((string)Microsoft.Win32.Registry.GetValue(NativeMethods.KeyUserData, "IsUpdates", bool.TrueString) ?? bool.TrueString))
                    return;

                // On Windows, Path.Combine inserts a backslash between the parts unless the base
                // address already ends with a separator; with a base ending in '/', the result is
                // that base followed directly by NewRelease/.
                var newReleaseAddress = Path.Combine(baseUpdateAddress, "NewRelease/");
                // The awaited task is the continuation itself, so the critical check below starts
                // only after this one has finished; the continuation runs on
                // _currentTaskScheduler.
                await CheckApplicationNewVersionAsync(newReleaseAddress).ContinueWith(t =>
                {
                    try
                    {
                        // Result rethrows a failed or cancelled check as AggregateException, which
                        // the catch below receives.
                        var version = t.Result;
                        if (assembleVersion.IsLessByMajorMinor(version))
                        {
                            ShowNewReleaseMessage(version, newReleaseAddress, mainForm);
                        }
                    }
                    catch (AggregateException ae)
                    {
                        // Handle marks web and HTTP errors as handled. If any other inner
                        // exception is present, Handle throws a new AggregateException holding
                        // those, and the message line is skipped. The continuation then faults,
                        // and the await above sends that exception to the outer catch, so the
                        // critical check is skipped too.
                        ae.Flatten().Handle(item => item is System.Net.WebException || item is System.Net.Http.HttpRequestException);
                        _view.SetExclamationMessage(Properties.Resources.NotConnectedWithServerNewReleases);
                    }
                }, _currentTaskScheduler);

                // The second check reads the folder named by GetMajorMinorVersion() followed by
                // '/', joined to the base address in the same way.
                var criticalUpdateAddress = Path.Combine(baseUpdateAddress, GetMajorMinorVersion() + "/");
                await CheckApplicationNewVersionAsync(criticalUpdateAddress).ContinueWith(t =>
                {
                    try
                    {
                        var version = t.Result;
                        if (assembleVersion.IsLessByBuildRevision(version))
                        {
                            ShowCriticalUpdateMessage(version, criticalUpdateAddress, mainForm);
                        }
                    }
                    catch (AggregateException ae)
                    {
                        // Same handling as in the first check, with the message about critical
                        // releases instead.
                        ae.Flatten().Handle(item => item is System.Net.WebException || item is System.Net.Http.HttpRequestException);
                        _view.SetExclamationMessage(Properties.Resources.NotConnectedWithServerCriticalReleases);
                    }
                }, _currentTaskScheduler);


            }
            catch (Exception ex)
            {
                // GetBaseException unwraps an aggregate that holds a single error, so that error's
                // own message is shown rather than the wrapper's.
                Jalmenex.MessageBox.MessageBoxEx.Show(ex.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, Jalmenex.ExternalInterfaces.JalmenexSystemImages.Exclamation, _view.Window);
            }
        }

        /// <summary>
        /// Loads the messages from the address that IsTestBanners picks, translates each one, and
        /// lets the filter service choose which to show. The popup opens only when at least one
        /// message remains. A failure in loading or filtering is not caught here and reaches the
        /// caller.
        /// </summary>
        internal async Task TryLoadInformationMessage(IFormView mainForm)
        {
            // Select is deferred, so the translation runs while Filter enumerates the sequence.
            var messages = (await _loadInformationMessageFromServerService.Load(Brand.Current.GetAddressOfUpdates(IsTestBanners)))
                .Select(item => _informationMessageTranslator.To(item));

            // ToList enumerates the filtered messages once, so Any and the popup both use the same
            // list.
            var filterMessages = (await _filterInformationMessagesService.Filter(messages)).ToList();

            if (filterMessages.Any())
            {
                mainForm.PopupNotifyService.ShowInformationMessages(filterMessages);
            }
        }


    }
}

/*
 * Builds and wires the application's main window. The parameterless-style constructor runs first
 * through the chained call: it sets the selected culture on the current thread and then runs
 * InitializeComponent, so the designer controls exist before the injected constructor uses them.
 * The injected constructor then builds the object graph in dependency order. The library presenter
 * comes first, then the deserialization and import chain that takes it. Next come the open and
 * save-as project processors, then the serialization presenter, and last the main presenter from
 * the factory. Only after that does it add the variables view, command-line callbacks, status
 * panels, toolbars, menus, the property-grid context menu and the event subscriptions that need
 * the presenter.
 */
using CommandProcessor;
using JetBrains.Annotations;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Ninject;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Settings;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.ApplicationLayer.ST.Importing;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.DeviceTargets;
using ProgramRelayFBD.DomainLayer.Entities.Commands;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ExternalComponents;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Macros;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.InfrastructureLayer.Details.Factories;
using ProgramRelayFBD.InfrastructureLayer.Details.Serialization;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.PropertyGrid;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.General;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Managers;
using EventManager = MVP.EventManager;
using ProgramRelayFBD.Serialization;
using Application = System.Windows.Forms.Application;
using DateTimeProvider = ProgramRelayFBD.InfrastructureLayer.Details.DateTimeProvider;
using IDateTimeProvider = ProgramRelayFBD.ApplicationLayer.Simulation.IDateTimeProvider;
using IInitializeElementService = ProgramRelayFBD.DomainLayer.SchemeModels.Elements.IInitializeElementService;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using Thread = System.Threading.Thread;
using WindowState = System.Windows.Forms.FormWindowState;
using CommandResult = CommandProcessor.CommandResult;
using OpenProjectCommand = ProgramRelayFBD.ApplicationLayer.ProjectSerialization.OpenProjectCommand;

namespace ProgramRelayFBD.PresentationLayer
{
    public partial class Form1 : NForm,
        ILibraryView,
        IFormView,
        IWindow,
        IModifiedEventHandler,
        IDockManagerContainer,
        IStatusBarOwner,
        IObjectPropertyView, 
        IUpdateUserProgramService,
        ISerializationView,
        IManagerHelloWindow,
        IProgress<Tuple<int, object>>,
        IDeviceDescriptor
    {
        /// <summary>
        /// Each key is a separate new object, so it is equal only to itself by reference; no two of
        /// these keys can collide.
        /// </summary>
        private readonly object CalibratingDeviceKey = new object();
        private readonly object FindFocusedCommandKey = new object();
        private readonly object ClosedAllDocumentsKey = new object();
        private readonly object DeviceConnectedChangedKey = new object();
        /// <summary>
        /// The form starts in the closed-project state shared through ClosedProject.Instance, so
        /// nothing counts as open until a project is loaded.
        /// </summary>
        private IProjectState _projectInState = ClosedProject.Instance;
        /// <summary>
        /// Starts with no restart pending.
        /// </summary>
        private ApplicationRestartState _applicationRestartState = ApplicationRestartState.None();
        /// <summary>
        /// Created unsignaled, so the first wait blocks until Set is called; each Set releases one
        /// waiter and the event then resets by itself.
        /// </summary>
        private readonly AutoResetEvent _eventInterval = new AutoResetEvent(false);

        /// <summary>
        /// Текущий выбранный документ библиотеки компонентов.
        /// </summary>
        private Type typeLibraryDocument = typeof(MyLibraryDocument);

        /// <summary>
        /// The reference is readonly but the list's contents can still change; it starts empty.
        /// </summary>
        private readonly List<ModuleDescription> listModuleDescriptions = new List<ModuleDescription>();
        private readonly EventManager eventManager = new EventManager();

        /// <summary>
        /// Both constructors end up here: the injected constructor chains to this one, so culture
        /// setup and InitializeComponent always happen before any of its own steps.
        /// </summary>
        public Form1([NotNull] IDescriptionItemSerializer descriptionItemSerializer)
        {
            _descriptionItemSerializer = descriptionItemSerializer;
            
            _selectedCulture = GetSelectedCulture();
            // Culture and UI culture are set together so that number and date formatting agree
            // with the language of the resource strings.
            Thread.CurrentThread.CurrentCulture = _selectedCulture;
            Thread.CurrentThread.CurrentUICulture = _selectedCulture;
            Thread.CurrentThread.SetDefaultCultureForAllThreads(_selectedCulture);
            
            // Runs after the culture is set, so resource-backed designer text loads in the
            // selected language.
            InitializeComponent();
        }

        /// <summary>
        /// Ninject injects every parameter; the stContextProcessor argument is resolved through the
        /// binding named "StContext" rather than the default one.
        /// </summary>
        public Form1(CommandLineParser commandLineParser,
            FormPresenterFactory presenterFactory,
            FunctionRepository stFunctionRepo,
            IProjectSettingsModelRepository projectSettingsModelRepo,
            DrawingDocumentRepository drawingDocumentRepo,
            IDocumentModelSerializer documentModelSerializer,
            IVariableUniqueIdModificatorSerializer variableUniqueIdModificatorSerializer,
            IDeviceTargetRepository deviceTargetRepo,
            IObsoleteDeviceTargetRepository obsoleteDeviceTargetRepository,
            IDeviceExtensionTargetRepository deviceExtensionTargetRepo,
            IContainerTemplateRepository containerTemplateRepository,
            IDescriptionItemRepository descriptionItemRepository,
            IShowProgrammingViewService showProgrammingViewService,
            IReadFromFileService readFromFileService,
            FunctionBlockTemplateRepository stFunctionBlockRepo,
            IExportToFileService saveMacroTemplateToFile,
            IGenerateElementScreenshot generateElementScreenshot,
            FunctionMetaDataRepository stFunctionMetaDataRepo,
            FunctionBlockMetaDataRepository stFunctionBlockMetaDataRepo,
            IInitializeStElementService initializeStElementService,
            IMoveFileService moveFileService,
            IShowOpenFileDialog showOpenFileDialog,
            IShowSaveFileDialog showSaveFileDialog,
            IGetAvailableFileNameService getAvailableFileNameService,
            IShowSelectFirmwareForm showSelectFirmwareForm,
            ICopyFileService copyFileService,
            ISystemFunctionBlockSourceLoader standardFunctionBlockSourceLoader,
            ISystemFunctionSourceLoader standardFunctionSourceLoader,
            IMappingParameterRepository mappingParameterRepo,
            IEventAggregator eventAggregator,
            IDateTimeProvider simulatorDateTimeProvider,
            ICheckProgramElementPasswordService checkProgramElementPasswordService,
            [Named("StContext")] StContextProcessorProxy stContextProcessor,
            IDescriptionItemSerializer descriptionItemSerializer,
            IUpdateOldProjectCommandProcessor updateOldProjectCommandProcessor,
            ICheckImportDataForCompatibilityService checkImportDataForCompatibilityService,
            WatchPanelManager watchPanelManager,
            IWriteToFileService writeToFileService,
            IRunUpdateService runUpdateService,
            IStartProcessService startProcessService,
            CleanLogFilesService cleanLogFilesService,
            IShowApplicationSettingsWindowService showApplicationSettingsWindowService,
            IAutosaveActivationService autosaveActivationService,
            RestartApplicationService restartApplicationService,
            ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
            : this(descriptionItemSerializer)
        {
            // In hidden mode the window starts minimized. The same check also skips the
            // open-project progress form and the background open-dialog thread further down.
            if (commandLineParser.IsHide())
                WindowState = WindowState.Minimized;

            // The device from the configuration singleton is kept so the form can subscribe to its
            // connection-name change at the end of this constructor.
            _device = ConfigApplication.Instance.GetDevice();
            _simulatorDateTimeProvider = simulatorDateTimeProvider;
            // The ImageList and the property-grid ContextMenuStrip created below are owned by this
            // container, so they are disposed with it.
            components = new Container();
            // Preferred docking size is 216 by 214 pixels; the title, key and content are set
            // later, once the presenter exists.
            _variablesPanel = new NDockingPanel
            {
                SizeInfo = new NSizeInfo {PrefferedSize = new Size(216, 214)}
            };
            _watchPanel = new NDockingPanel
            {
                Text = Resources.WatchPanelTitle
            };
            _helpProvider = new HelpProvider();
            // Captures the scheduler of the constructing thread's synchronization context, so
            // tasks scheduled on it run back on the UI thread. It throws if the current thread has
            // no synchronization context.
            _currentTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            _updateToolbarService = new UpdateToolbarService();
            _commandLineParser = commandLineParser;
            var functionRepo = stFunctionRepo;
            _initializeElementService = new InitializeElementService(drawingDocumentRepo);
            _drawingDocumentRepo = drawingDocumentRepo;
            _updateOldProjectCommandProcessor = updateOldProjectCommandProcessor;
            var deviceTargetRepository = deviceTargetRepo;
            // Only some arguments are null-checked here; a null readFromFileService stops
            // construction with ArgumentNullException before anything depends on it.
            var readFromFileService1 = readFromFileService ?? throw new ArgumentNullException(nameof(readFromFileService));
            var functionBlockRepo = stFunctionBlockRepo;
            _moveFileService = moveFileService;
            _showOpenFileDialog = showOpenFileDialog;
            _getAvailableFileNameService = getAvailableFileNameService;
            _mappingParameterRepo = mappingParameterRepo;
            var errorStreamOut = new DefaultErrorStreamOut(Window);
            _eventAggregator = eventAggregator;
            _stContextProcessorProxy = stContextProcessor;
            // Given this form as context; the same factory later supplies the ST function and
            // function-block creation contexts.
            var contextCommandFactory = new ContextCommandFactory(this);
            // The progress model is shared with the library presenter so library loading can
            // report progress through it.
            _componentsLibraryProgress = new ProgressViewModel();
            // The form is passed twice because it serves two roles that the presenter takes as
            // separate arguments. The presenter must exist before the import services below, which
            // take it as a parameter.
            _presenterLibrary = new LibraryPresenter(
                this,
                this,
                libraryBrowser,
                stFunctionRepo,
                _stContextProcessorProxy,
                contextCommandFactory,
                _drawingDocumentRepo,
                _componentsLibraryProgress,
                functionBlockRepo,
                stFunctionMetaDataRepo,
                stFunctionBlockMetaDataRepo,
                checkProgramElementPasswordService
            );
            // GetModuleVisualization is passed as a delegate, so the visualization is obtained
            // each time the processor calls it rather than once here.
            var importVisualizationStyleFromFileProcessor = new ImportVisualizationStyleFromFileProcessor(
                new Func<IModuleVisualization>(GetModuleVisualization),
                new ExternalComponentMetaDataReader(null),
                null);
            var macroTemplateReader = new MacroTemplateReader(deviceTargetRepo);
            // The macro import service gets this form and the library presenter; it is later
            // handed to the function-block deserializer in two parameter positions.
            var importMacroToProjectService = new ImportMacroToProjectService(
                macroTemplateReader,
                checkImportDataForCompatibilityService,
                this,
                _presenterLibrary,
                drawingDocumentRepo,
                importVisualizationStyleFromFileProcessor,
                null);
            // These services are checked eagerly so that a missing binding fails here rather than
            // at first use.
            _showApplicationSettingsWindowService = showApplicationSettingsWindowService ?? throw new ArgumentNullException(nameof(showApplicationSettingsWindowService));
            _autosaveActivationService = autosaveActivationService ?? throw new ArgumentNullException(nameof(autosaveActivationService));
            _restartApplicationService = restartApplicationService ?? throw new ArgumentNullException(nameof(restartApplicationService));
            // One invoker wraps this form and is shared by the project info provider and the
            // snapshot service, so both marshal work to the same UI thread.
            _uiThreadInvoker = new UiThreadInvoker(this);
            _projectInfoProvider = new ProjectInfoProvider(this, _uiThreadInvoker);
            _projectSnapshotProviderService = 
                new ProjectSnapshotProviderServiceFactory().Create(
                this,
                drawingDocumentRepo,
                documentModelSerializer,
                projectSettingsModelRepo,
                variableUniqueIdModificatorSerializer,
                stFunctionRepo,
                stFunctionBlockRepo, _uiThreadInvoker);
            // One zip instance serves both the function and the function-block deserializers.
            var unzipArchiveService = new ZipArchive();
            var functionAddedEventHandler = new FunctionAddedEventHandler(_presenterLibrary);
            var stProgramElementSerializer = new StProgramElementSerializer();
            var functionBlockAddedEventHandler = new FunctionBlockAddedEventHandler(_presenterLibrary);

            // Handles renames of functions that are called from blocks by rewriting block source
            // through ChangeSourceCodeService.
            var invokedFromBlockFunctionRenamedEventHandler =
                new InvokedFromBlockFunctionRenamedEventHandler(functionBlockRepo, new ChangeSourceCodeService());
            // The deserializers form a chain: component import calls the function deserializer,
            // which calls the function-block deserializer, which calls macro import. Each inner
            // object fills two parameter slots of the next one.
            var deserializeFunctionBlockProcessor = new DeserializeFunctionBlockProcessor(
                functionBlockAddedEventHandler,
                functionBlockRepo,
                stProgramElementSerializer,
                unzipArchiveService,
                functionRepo,
                invokedFromBlockFunctionRenamedEventHandler,
                checkImportDataForCompatibilityService,
                importMacroToProjectService,
                importMacroToProjectService);

            var deserializeFunctionProcessor = new DeserializeFunctionProcessor(
                functionRepo,
                functionAddedEventHandler,
                unzipArchiveService,
                stProgramElementSerializer,
                checkImportDataForCompatibilityService,
                deserializeFunctionBlockProcessor,
                deserializeFunctionBlockProcessor);

            // The finished import service is kept in a field and is also passed to both the
            // serialization presenter and the main presenter factory.
            _importComponentToProjectService = new ImportComponentToProjectService(
                deserializeFunctionProcessor,
                deserializeFunctionProcessor,
                readFromFileService1,
                this,
                _stContextProcessorProxy,
                functionRepo,
                functionBlockRepo,
                _presenterLibrary);
            _truncateNameToMaxLengthService = truncateNameToMaxLengthService ??
                                              throw new ArgumentNullException(nameof(truncateNameToMaxLengthService));

            // Both branches build the same inner processor with the same arguments. In normal mode
            // it is wrapped so that opening shows a progress form; in hidden mode the bare
            // processor is used and no window appears.
            IOpenProjectCommandProcessor<OpenProjectCommand> openProjectCommandProcessorBase = 
                !commandLineParser.IsHide()
                    ? new OpenProjectWithProgressCommandProcessor(
                        new ShowProgressForm(this, null),
                        CreateOpenProjectCommandProcessor(
                            drawingDocumentRepo,
                            projectSettingsModelRepo,
                            deviceTargetRepo,
                            obsoleteDeviceTargetRepository,
                            stFunctionRepo,
                            stFunctionBlockRepo,
                            stFunctionMetaDataRepo,
                            stFunctionBlockMetaDataRepo,
                            initializeStElementService,
                            standardFunctionSourceLoader,
                            standardFunctionBlockSourceLoader,
                            copyFileService))
                    : CreateOpenProjectCommandProcessor(
                        drawingDocumentRepo,
                        projectSettingsModelRepo,
                        deviceTargetRepo,
                        obsoleteDeviceTargetRepository,
                        stFunctionRepo,
                        stFunctionBlockRepo,
                        stFunctionMetaDataRepo,
                        stFunctionBlockMetaDataRepo,
                        initializeStElementService,
                        standardFunctionSourceLoader,
                        standardFunctionBlockSourceLoader,
                        copyFileService);
            
            // Save-as asks for a path through the save dialog, informs the autosave service, and
            // delegates the writing to a serializer that uses the JSON-format save processor.
            // GetShowingMessage is passed as a method group and is called by the processor, not
            // here.
            var saveProjectAsCommandProcessor = new SaveProjectAsCommandProcessor(
                showSaveFileDialog,
                this,
                _autosaveActivationService,
                CreateProjectContext(),
                GetShowingMessage,
                serializeProjectCommandProcessor: new SerializeProjectCommandProcessor(
                    drawingDocumentRepo,
                    this,
                    stFunctionRepo,
                    stFunctionBlockRepo,
                    stFunctionBlockMetaDataRepo,
                    new SaveJsonFormatProjectProcessor(drawingDocumentRepo, null)));

            // Errors from opening and saving go through a wrapper that also takes this form as the
            // hello-window manager.
            _serializationPresenter = new SerializationPresenter(
                this,
                _initializeElementService,
                new ShowErrorMessageWithHidingHelloWindow(errorStreamOut, this),
                openProjectCommandProcessorBase,
                deviceExtensionTargetRepo,
                drawingDocumentRepo,
                saveProjectAsCommandProcessor,
                new SuspendNViewSelectionService(),
                showSaveFileDialog,
                saveMacroTemplateToFile,
                generateElementScreenshot,
                stFunctionRepo,
                stFunctionMetaDataRepo,
                _stContextProcessorProxy,
                stFunctionBlockRepo,
                stFunctionBlockMetaDataRepo,
                _importComponentToProjectService,
                new DateTimeProvider(),
                new VersionPolicyRulesFactory(stFunctionRepo, stFunctionBlockRepo),
                _truncateNameToMaxLengthService);
            
            // Both creation contexts come from the same factory that was bound to this form
            // earlier.
            _createStFunctionCommandContext = contextCommandFactory.ForStFunctionCreation();
            _createStFunctionBlockCommandContext = contextCommandFactory.ForStFunctionBlockCreation();
            // Maps status-bar controls to the command each one runs; the map starts empty.
            _clickableStatusPanels = new Dictionary<Control, ActionCommandEx>();
            _runUpdateService = runUpdateService;
            _startProcessService = startProcessService;
            // The updates view reuses the same update and process-start services stored just
            // above.
            _showApplicationUpdates =
                new ShowApplicationUpdatesView(this, _runUpdateService, _startProcessService);
            _watchPanelManager = watchPanelManager;
            _writeToFileService = writeToFileService ?? throw new ArgumentNullException(nameof(writeToFileService));
            _cleanLogFilesService = cleanLogFilesService ?? throw new ArgumentNullException(nameof(cleanLogFilesService));
            
            // Groups the dock manager with the two designer panels and the two panels created in
            // this constructor, so the presenter can manage all four through one object.
            var mainFrameFacade = 
                new MainFrameFacade(
                dockManager,
                panelLibrary,
                panelProperty,
                _variablesPanel,
                _watchPanel
                );
            
            // The main presenter needs the serialization presenter, the facade and the import
            // service, so it must be created after all of them.
            _presenter = presenterFactory.Create(
                this,
                _serializationPresenter,
                mainFrameFacade,
                deviceTargetRepository,
                _eventAggregator,
                _stContextProcessorProxy,
                containerTemplateRepository,
                descriptionItemRepository,
                drawingDocumentRepo,
                showProgrammingViewService,
                showSelectFirmwareForm,
                _importComponentToProjectService);
            // The returned registration is kept so the presenter's join to the ST context can be
            // referred to later.
            _stContextRegistration = _presenter.JoinStContext(stContextProcessor, checkProgramElementPasswordService);
            _presenter.IsOfflineMode = ConfigApplication.Instance.IsOfflineMode;

            _variablesPanel.Text = Resources.VariablesPanel;
            _variablesPanel.Key = "variablesPanel";
            // Must follow presenter creation, because the view is built from the presenter's
            // variables-panel presenter.
            _variablesPanel.Controls.Add(new InfrastructureLayer.PresentationLayer.Views.VariablesListView(_presenter.VariablesPanelPresenter) { Dock = DockStyle.Fill });
            _selectedCulture = GetSelectedCulture();
            // These callbacks are only registered here; the parser invokes them later when its
            // matching command-line options are handled.
            commandLineParser.AddOpenFileCommand(new Func<Task>(OnOpenFile));
            commandLineParser.AddInfoLineCommand(new Func<Task>(OnCommandInfoLine));
            commandLineParser.AddPipeLineCommand(new Action<string>(OnPipeLine));
            _presenter.IsTestUpdate = commandLineParser.IsTestUpdate();
            _presenter.IsTestBanners = commandLineParser.IsTestBanners();
            // Owned by the components container; it holds the lock icon used by the dock manager.
            var imageList = new ImageList(components);
            imageList.Images.Add(Resources.Lock_16);
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            _dockManagerImageList = imageList;
            
            _commandDateTime = new NControlHostCommand();
            // Shows simulator time in the status bar. It is neither selectable nor clickable and
            // only offers a tooltip.
            panelTimeSimulator =
                new ClickableStatusPanel
                {
                    Dock = DockStyle.Fill,
                    AutoSize = true,
                    FlatStyle = FlatStyle.Flat,
                    Margin = new Padding(0),
                    ButtonProperties =
                    {
                        TooltipInfo =
                        {
                            ContentText = Resources.String203
                        }
                    },
                    Selectable = false,
                    DisableClickable = true,
                };
            panelTimeSimulator.MouseMove += PanelStatusOnMouseMove;
            _panelCommandsController = new PanelCommandsAgent();
            _watchPanelCommand = _presenter.CreateWatchPanelCommand();
            _helloFormPresenter = new HelloFormPresenter(this);
            // A background thread does not keep the process alive at exit. Its culture is copied
            // explicitly so the dialog it opens uses the selected language.
            if (!commandLineParser.IsHide())
            {
                var threadShowOpenProject = new Thread(OpenOpenProjectFileDialog)
                {
                    IsBackground = true,
                    CurrentCulture = _selectedCulture,
                    CurrentUICulture = _selectedCulture
                };
                threadShowOpenProject.Start();
            }
            LoadConfigPanels();
            // GetManifestResourceStream returns null when the name is not found, and the Icon
            // constructor does not accept null. The using block disposes the stream after the icon
            // is created.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ProgramRelayFBD.logic.ico"))
            {
                Icon = new Icon(stream);
            }
            InitializeStatusPanels();
            // The user-functions toolbar is added before the loop below, so it gets the same
            // non-hideable, no-pendant settings as the others.
            nCommandBarsManager1.Toolbars.Add(CreateUserFunctionsToolbar());
            nCommandBarsManager1.AllowCustomize = false;
            foreach (NDockingToolbar toolbar in nCommandBarsManager1.Toolbars)
            {
                toolbar.HasPendantCommand = false;
                toolbar.AllowHide = false;
                // The exact-type comparison means only an NMenuBar itself is kept from floating,
                // not a type derived from it.
                if (toolbar.GetType() == typeof(NMenuBar))
                    toolbar.CanFloat = false;
            }

            // The watch-panel command created from the presenter is placed on the simulator
            // toolbar.
            toolbarSimulator.Commands.Add(_watchPanelCommand);
            InitializeMenuCommands();
            // Adds a single reset item to the property grid; the menu is owned by the components
            // container.
            ContextMenuStrip menu = new ContextMenuStrip(this.components);
            var menuItem = new System.Windows.Forms.ToolStripMenuItem(Resources.String585, null, OnResetProperty);
            menu.Items.Add(menuItem);
            propertyGrid.ContextMenuStrip = menu;
            // Re-evaluated each time the menu opens. The item is enabled only when an object and a
            // grid item are selected and the item either has no parent or its parent is its own
            // first child item. With no parent the || short-circuits and GridItems is never read.
            menu.Opening += (_, _) => menuItem.Enabled = propertyGrid.SelectedObject != null
                                                         && propertyGrid.SelectedGridItem != null
                                                         && (propertyGrid.SelectedGridItem.Parent == null ||
                                                             propertyGrid.SelectedGridItem.Parent == propertyGrid.SelectedGridItem.GridItems[0]);
            // Registers a new collection with the global commands manager, with UpdateCommands as
            // its update callback.
            Program.CommandsManager.AddCollection(new CommandCollection(false), UpdateCommands);
            InitializeBindings();
            // OnDisposePresenters is registered so the presenters are handled when this form is
            // disposed.
            DisposedComponent.Register(this, OnDisposePresenters);
            // The help file is looked up by the brand's file name in the application's base
            // directory, not the working directory.
            _helpProvider.HelpNamespace = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Brand.Current.GetHelpFileName());
            this.HelpRequested += Form1_HelpRequested;
            // These subscriptions come last, after the device, presenter and watch panel are fully
            // built, so no handler runs against a half-initialized form.
            _device.CurrentConnectionNameChanged += OnCurrentConnectionNameChanged;
            _presenter.UpdatesStatusPanelShowing += OnUpdatesStatusPanelShowing;
            _presenter.SimulatorTimeCycleChanged += OnPresenterOnSimulatorTimeCycleChanged;
            _presenter.DocumentAdded += OnDocumentAdded;
            _presenter.WatchPanelVisibleChanged += OnPresenterWatchPanelVisibleChanged;
            _presenter.ProjectDeviceDescriptionChanged += OnPresenterProjectDeviceDescriptionChanged;
            _watchPanel.Closed += WatchPanelOnClosed;
            // The property grid gets a site built over the project settings repository.
            propertyGrid.Site = new PropertyPanelSite(projectSettingsModelRepo);
        }
    }
}

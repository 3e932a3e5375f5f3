/*
 * Builds the main editor window and connects it to the injected repositories and services. The
 * light constructor sets the chosen culture on the current thread and then on all threads before
 * the designer controls are created. The full constructor chains to it, so those controls already
 * exist when its body builds the library, serialization and main presenters. The form passes
 * itself as the view to most of them. The import, open and save processors are built first, then
 * the presenters that take them, then toolbars, status panels, command controllers and event
 * subscriptions, which need the presenter to exist. When the command line asks for a hidden start,
 * the window starts minimized, the open-project progress form is skipped and the startup-options
 * thread is not started.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommandProcessor;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Ninject;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.ApplicationLayer.ST.Importing;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.DeviceTargets;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Macros;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Details.Factories;
using ProgramRelayFBD.InfrastructureLayer.Details.Serialization;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.PropertyGrid;
using ProgramRelayFBD.Managers;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer
{
    public partial class Form1 : NForm, ILibraryView, IFormView, IWindow, IModifiedEventHandler, IDockManagerContainer, IStatusBarOwner, IObjectPropertyView, IUpdateUserProgramService, ISerializationView, IManagerHelloWindow, IProgress<Tuple<int, object>>, IDeviceDescriptor
    {
        #region Переменные

        /// <summary>
        /// Each key is a separate new object, so it is equal only to itself by reference and the
        /// four keys can never collide.
        /// </summary>
        private readonly object CalibratingDeviceKey = new object();
        private readonly object FindFocusedCommandKey = new object();
        private readonly object ClosedAllDocumentsKey = new object();
        private readonly object DeviceConnectedChangedKey = new object();
        /// <summary>
        /// A new form has no project open; the state object is replaced once a project is opened or
        /// created.
        /// </summary>
        private IProjectState _projectInState = ClosedProject.Instance;
        /// <summary>
        /// No restart is pending when the window is created.
        /// </summary>
        private ApplicationRestartState _applicationRestartState = ApplicationRestartState.None();
        /// <summary>
        /// The event starts unsignaled, so a wait on it blocks until Set is called; each Set
        /// releases one waiter and then resets automatically.
        /// </summary>
        private readonly AutoResetEvent _eventInterval = new AutoResetEvent(false);
        /// <summary>
        /// Not readonly, so the document type used for library documents can be replaced after
        /// construction; it starts as MyLibraryDocument.
        /// </summary>
        private Type typeLibraryDocument = typeof(MyLibraryDocument);
        private readonly List<ModuleDescription> listModuleDescriptions = new List<ModuleDescription>();
        private readonly EventManager eventManager = new();
        #endregion
        /// <summary>
        /// The culture is applied before InitializeComponent so that localized resources read by
        /// the designer code use the selected culture rather than the system one.
        /// </summary>
        public Form1(IDescriptionItemSerializer descriptionItemSerializer)
        {
            _descriptionItemSerializer = descriptionItemSerializer;
            _selectedCulture = GetSelectedCulture();
            Thread.CurrentThread.CurrentCulture = _selectedCulture;
            Thread.CurrentThread.CurrentUICulture = _selectedCulture;

            Jalmenex.General.TaskExtensions.SetDefaultCultureForAllThreads(Thread.CurrentThread, _selectedCulture);

            InitializeComponent();
        }

        /// <summary>
        /// Chains to the light constructor, so culture, designer controls such as dockManager,
        /// libraryBrowser and propertyGrid, and _descriptionItemSerializer are all set before this
        /// body runs.
        /// </summary>
        public Form1(CommandLineParser commandLineParser, FormPresenterFactory presenterFactory,
            FunctionRepository stFunctionRepo, IProjectSettingsModelRepository projectSettingsModelRepo,
            DrawingDocumentRepository drawingDocumentRepo, IDocumentModelSerializer documentModelSerializer, IVariableUniqueIdModificatorSerializer variableUniqueIdModificatorSerializer,
            IDeviceTargetRepository deviceTargetRepo, IObsoleteDeviceTargetRepository obsoleteDeviceTargetRepository, IDeviceExtensionTargetRepository deviceExtensionTargetRepo, IContainerTemplateRepository containerTemplateRepository,
            IDescriptionItemRepository descriptionItemRepository, IShowProgrammingViewService showProgrammingViewService, IReadFromFileService readFromFileService,
            FunctionBlockTemplateRepository stFunctionBlockRepo, IExportToFileService saveMacroTemplateToFile, IGenerateElementScreenshot generateElementScreenshot, FunctionMetaDataRepository stFunctionMetaDataRepo,
            FunctionBlockMetaDataRepository stFunctionBlockMetaDataRepo, IInitializeStElementService initializeStElementService, IMoveFileService moveFileService, IShowOpenFileDialog showOpenFileDialog,
            IShowSaveFileDialog showSaveFileDialog, IGetAvailableFileNameService getAvailableFileNameService, IShowSelectFirmwareForm showSelectFirmwareForm, ICopyFileService copyFileService,
            ISystemFunctionBlockSourceLoader standardFunctionBlockSourceLoader, ISystemFunctionSourceLoader standardFunctionSourceLoader,
            IMappingParameterRepository mappingParameterRepo, IEventAggregator eventAggregator, IDateTimeProvider simulatorDateTimeProvider, ICheckProgramElementPasswordService checkProgramElementPasswordService, [Named("StContext")] ICommandProcessor stContextProcessor,
            IDescriptionItemSerializer descriptionItemSerializer, IUpdateOldProjectCommandProcessor updateOldProjectCommandProcessor,
            ICheckImportDataForCompatibilityService checkImportDataForCompatibilityService, WatchPanelManager watchPanelManager, IWriteToFileService writeToFileService,
            IRunUpdateService runUpdateService, IStartProcessService startProcessService, CleanLogFilesService cleanLogFilesService,
            IShowApplicationSettingsWindowService showApplicationSettingsWindowService, IAutosaveActivationService autosaveActivationService, RestartApplicationService restartApplicationService,
            ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
            : this(descriptionItemSerializer)
        {
            // A hidden start only minimizes the window; the rest of the construction still runs.
            if (commandLineParser.IsHide()) WindowState = FormWindowState.Minimized;
            _device = ConfigApplication.Instance.GetDevice();
            _simulatorDateTimeProvider = simulatorDateTimeProvider;

            components = new Container();
            _variablesPanel = new NDockingPanel
            {
                SizeInfo = new NSizeInfo()
                {
                    PrefferedSize = new Size(216, 214)
                }
            };
            _watchPanel = new NDockingPanel() { Text = Resources.WatchPanelTitle };
            _helpProvider = new HelpProvider();
            // Captured here while running on the UI thread, so tasks scheduled on it later run
            // back on that thread.
            _currentTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            _updateToolbarService = new UpdateToolbarService();
            _commandLineParser = commandLineParser;
            _initializeElementService = new ApplicationLayer.SchemeEditor.InitializeElementService(drawingDocumentRepo);
            _drawingDocumentRepo = drawingDocumentRepo;
            _updateOldProjectCommandProcessor = updateOldProjectCommandProcessor;
            // Only some dependencies are checked for null, and each check throws
            // ArgumentNullException at the point it runs. The others are stored as passed.
            IReadFromFileService checkedReadFromFileService = readFromFileService ?? throw new ArgumentNullException(nameof(readFromFileService));
            _moveFileService = moveFileService;
            _showOpenFileDialog = showOpenFileDialog;
            _getAvailableFileNameService = getAvailableFileNameService;
            _mappingParameterRepo = mappingParameterRepo;
            DefaultErrorStreamOut errorStreamOut = new DefaultErrorStreamOut(Window);

            _eventAggregator = eventAggregator;
            _stContextProcessorProxy = stContextProcessor;

            // The same factory later supplies the contexts for creating ST functions and function
            // blocks.
            ContextCommandFactory contextCommandFactory = new ContextCommandFactory(this);
            _componentsLibraryProgress = new ProgressViewModel();

            // The library presenter must be created before the macro import service, the
            // function-added handlers and the component import service, because each of them takes
            // it.
            _presenterLibrary = new LibraryPresenter(this, this, libraryBrowser, stFunctionRepo, _stContextProcessorProxy,
                contextCommandFactory, _drawingDocumentRepo, _componentsLibraryProgress,
                stFunctionBlockRepo, stFunctionMetaDataRepo, stFunctionBlockMetaDataRepo, checkProgramElementPasswordService);

            // This one instance is passed to the function-block deserializer for two separate
            // parameters.
            ImportMacroToProjectService importMacroToProjectService = new(new MacroTemplateReader(deviceTargetRepo),
                checkImportDataForCompatibilityService, this, _presenterLibrary, drawingDocumentRepo);

            _showApplicationSettingsWindowService = showApplicationSettingsWindowService ?? throw new ArgumentNullException(nameof(showApplicationSettingsWindowService));
            _autosaveActivationService = autosaveActivationService ?? throw new ArgumentNullException(nameof(autosaveActivationService));
            _restartApplicationService = restartApplicationService ?? throw new ArgumentNullException(nameof(restartApplicationService));
            _uiThreadInvoker = new UiThreadInvoker(this);
            _projectInfoProvider = new ProjectInfoProvider(this, _uiThreadInvoker);

            // The snapshot provider receives the UI-thread invoker along with the document,
            // settings and ST repositories.
            _projectSnapshotProviderService = new ProjectSnapshotProviderServiceFactory()
                .Create(this, drawingDocumentRepo, documentModelSerializer, projectSettingsModelRepo, variableUniqueIdModificatorSerializer, stFunctionRepo, stFunctionBlockRepo, _uiThreadInvoker);

            // A single archive and a single ST element serializer are shared by both deserialize
            // processors built below.
            ZipArchive zipArchive = new();
            FunctionAddedEventHandler functionAddedEventHandler = new(_presenterLibrary);
            StProgramElementSerializer stProgramElementSerializer = new();
            FunctionBlockAddedEventHandler functionBlockAddedEventHandler = new(_presenterLibrary);
            InvokedFromBlockFunctionRenamedEventHandler functionRenamedEventHandler = new(stFunctionBlockRepo, new ChangeSourceCodeService());

            // Built before the function processor because that processor takes it, twice, as a
            // dependency.
            DeserializeFunctionBlockProcessor deserializeFunctionBlockProcessor = new(functionBlockAddedEventHandler,
                stFunctionBlockRepo,
                stProgramElementSerializer,
                zipArchive,
                stFunctionRepo,
                functionRenamedEventHandler,
                checkImportDataForCompatibilityService,
                importMacroToProjectService,
                importMacroToProjectService);

            DeserializeFunctionProcessor deserializeFunctionProcessor = new(
                stFunctionRepo,
                functionAddedEventHandler,
                zipArchive,
                stProgramElementSerializer,
                checkImportDataForCompatibilityService,
                deserializeFunctionBlockProcessor,
                deserializeFunctionBlockProcessor);

            // The resulting import service is shared by the serialization presenter and the main
            // presenter created later.
            _importComponentToProjectService = new ImportComponentToProjectService(
                deserializeFunctionProcessor,
                deserializeFunctionProcessor,
                checkedReadFromFileService,
                this,
                _stContextProcessorProxy,
                stFunctionRepo,
                stFunctionBlockRepo,
                _presenterLibrary);

            _truncateNameToMaxLengthService = truncateNameToMaxLengthService ?? throw new ArgumentNullException(nameof(truncateNameToMaxLengthService));

            IOpenProjectCommandProcessor<OpenProjectCommand> openProjectCommandProcessor;
            // In hidden mode the plain open processor is used, so opening a project shows no
            // progress form.
            if (commandLineParser.IsHide())
            {
                openProjectCommandProcessor = CreateOpenProjectCommandProcessor();
            }
            else
            {
                // Otherwise the same kind of open processor is wrapped so that a progress form
                // owned by this window is shown while the project opens.
                openProjectCommandProcessor = new OpenProjectWithProgressCommandProcessor(new ShowProgressForm(this),
                    CreateOpenProjectCommandProcessor());
            }

            // Save-as serializes through SerializeProjectCommandProcessor, which writes with the
            // JSON-format project processor, and it also receives the autosave activation service.
            SaveProjectAsCommandProcessor saveProjectAsCommandProcessor = new(
                showSaveFileDialog,
                this,
                _autosaveActivationService,
                CreateProjectContext(),
                GetShowingMessage,
                new SerializeProjectCommandProcessor(
                    drawingDocumentRepo,
                    this, stFunctionRepo, stFunctionBlockRepo, stFunctionBlockMetaDataRepo, new SaveJsonFormatProjectProcessor(drawingDocumentRepo)));

            // Errors from opening and saving go through a wrapper that receives both the error
            // output and this form, which is also passed as the hello-window manager.
            _serializationPresenter = new SerializationPresenter(this, _initializeElementService,
                new ShowErrorMessageWithHidingHelloWindow(errorStreamOut, this),
                openProjectCommandProcessor, deviceExtensionTargetRepo, drawingDocumentRepo, saveProjectAsCommandProcessor, new SuspendNViewSelectionService(),
                showSaveFileDialog, saveMacroTemplateToFile, generateElementScreenshot,
                stFunctionRepo, stFunctionMetaDataRepo, _stContextProcessorProxy, stFunctionBlockRepo, stFunctionBlockMetaDataRepo, _importComponentToProjectService,
                new DateTimeProvider(),
                new VersionPolicyRulesFactory(stFunctionRepo, stFunctionBlockRepo),
                _truncateNameToMaxLengthService);

            _createStFunctionCommandContext = contextCommandFactory.ForStFunctionCreation();
            _createStFunctionBlockCommandContext = contextCommandFactory.ForStFunctionBlockCreation();
            // Starts empty and maps a status-bar control to the command it runs when clicked.
            _clickableStatusPanels = new Dictionary<Control, ActionCommandEx>();
            _runUpdateService = runUpdateService;
            _startProcessService = startProcessService;
            _showApplicationUpdates = new ShowApplicationUpdatesView(this, _runUpdateService, _startProcessService);
            _watchPanelManager = watchPanelManager;
            _writeToFileService = writeToFileService ?? throw new ArgumentNullException(nameof(writeToFileService));
            _cleanLogFilesService = cleanLogFilesService ?? throw new ArgumentNullException(nameof(cleanLogFilesService));

            // Both docking panels created earlier in this constructor must exist here, because the
            // facade takes them together with the designer's library and property panels.
            var mainFrameFacade = new MainFrameFacade(this.dockManager, this.panelLibrary, this.panelProperty, _variablesPanel, _watchPanel);
            _presenter = presenterFactory.Create(this, _serializationPresenter, mainFrameFacade, deviceTargetRepo,
                _eventAggregator, _stContextProcessorProxy, containerTemplateRepository, descriptionItemRepository, _drawingDocumentRepo,
                showProgrammingViewService, showSelectFirmwareForm, _importComponentToProjectService);
            // Offline mode is copied once from the application configuration; later changes to the
            // configuration are not picked up here.
            _presenter.IsOfflineMode = ConfigApplication.Instance.IsOfflineMode;
            this._variablesPanel.Text = Resources.VariablesPanel;
            // The key gives the variables panel a fixed identifier that is independent of its
            // localized title.
            this._variablesPanel.Key = "variablesPanel";

            // The culture is read again, and this value is the one the startup-options thread
            // below receives.
            _selectedCulture = GetSelectedCulture();
            // Add a command-line option for the open file command passed in by file association or by the command line
            commandLineParser.AddOpenFileCommand(HandleOpenFile);
            // These callbacks capture _presenter, which is already assigned at this point, so they
            // are safe to run as soon as the parser invokes them.
            commandLineParser.AddInfoLineCommand(() => _presenter.OpenFileCommandArgAsync(_writeToFileService, _cleanLogFilesService));
            commandLineParser.AddPipeLineCommand((name) => _presenter.PipeLineCommandAsync(name));
            _presenter.IsTestUpdate = commandLineParser.IsTestUpdate();
            _presenter.IsTestBanners = commandLineParser.IsTestBanners();

            // Passing components adds the image list to the form's container, so it is disposed
            // together with that container.
            _dockManagerImageList = new ImageList(components)
            {
                Images = { Resources.Lock_16 },
                ColorDepth = ColorDepth.Depth32Bit
            };
            _commandDateTime = new NControlHostCommand();
            // The simulator-time panel is not selectable and has clicking disabled; it serves as a
            // display with a tooltip.
            panelTimeSimulator = new ClickableStatusPanel()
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
                DisableClickable = true
            };
            // On mouse move the pointer location is forwarded to the presenter, which shows the
            // simulator time popup.
            panelTimeSimulator.MouseMove += (sender, e) =>
            {
                if (_presenter != null)
                {
                    _presenter.SimulatorTimePopupToolTip(e.Location);
                }
            };
            _panelCommandsController = new PanelCommandsAgent();
            // The watch-panel command comes from the presenter and is added to the simulator
            // toolbar further down.
            _watchPanelCommand = _presenter.CreateWatchPanelCommand();
            _helloFormPresenter = new HelloFormPresenter(this);

            if (!commandLineParser.IsHide())
            {
                // A background thread does not keep the process alive after the UI exits, and it
                // gets the same culture so that any text it produces matches the UI.
                var thread = new Thread(ProcessStartProcessOptions);
                thread.IsBackground = true;
                thread.CurrentCulture = _selectedCulture;
                thread.CurrentUICulture = _selectedCulture;
                thread.Start();
            }

            LoadConfigPanels();

            // The window icon is read from an embedded manifest resource, and the stream is
            // disposed as soon as the Icon has been built.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ProgramRelayFBD.logic.ico"))
            {
                Icon = new Icon(stream);
            }

            // Status panels are initialized only after the presenter and panelTimeSimulator exist,
            // because they may reference them.
            InitializeStatusPanels();

            // CommandBar для user функций
            this.nCommandBarsManager1.Toolbars.Add(this.CreateUserFunctionsToolbar());
            // Запрещено использование кастомайзера
            nCommandBarsManager1.AllowCustomize = false;

            // Запрет try hide command и возможность скрытия панели для всех тулбаров
            foreach (NDockingToolbar toolbar in nCommandBarsManager1.Toolbars)
            {
                toolbar.HasPendantCommand = false; // запрет кнопки try
                toolbar.AllowHide = false; // запрет скрытия панели через контекстное меню

                // This is an exact type comparison, so a subclass of NMenuBar would not be matched
                // and could still float.
                if (toolbar.GetType() == typeof(NMenuBar))
                {
                    toolbar.CanFloat = false; // всегда закрепленная панель меню
                }
            }

            // The watch-panel command is added only now, after the toolbar loop, so the loop's
            // settings affect only the toolbars and not this command.
            this.toolbarSimulator.Commands.Add(this._watchPanelCommand);

            InitializeMenuCommands();

            ContextMenuStrip propertyContextMenu = new ContextMenuStrip(components);
            // The menu item resets the selected property through OnResetProperty.
            ToolStripMenuItem resetPropertyMenuItem = new ToolStripMenuItem(Resources.String585, null, OnResetProperty);
            propertyContextMenu.Items.Add(resetPropertyMenuItem);
            propertyGrid.ContextMenuStrip = propertyContextMenu;
            propertyContextMenu.Opening += (sender, e) =>
            {
                // Category rows in a PropertyGrid have no PropertyDescriptor, so the reset item is
                // disabled unless an actual property row is selected.
                resetPropertyMenuItem.Enabled = propertyGrid.SelectedGridItem?.PropertyDescriptor != null;
            };

            // связывание панелей управления с контроллерами
            Program.CommandsManager.AddCollection(new CommandCollection(false),
                (commands) =>
                {
                    // Makes this form the controller for each file and simulator command listed
                    // here. ClosedAllDocuments is attached with AddController, unlike the others,
                    // which use SetController.
                    commands.FileCommands.NewProject.SetController(this);
                    commands.FileCommands.ClosedAllDocuments.AddController(this);
                    commands.FileCommands.DeleteCurrentDevice.SetController(this);
                    commands.FileCommands.OpenDeviceProgramming.SetController(this);
                    commands.FileCommands.SaveAsStandardProject.SetController(this);
                    commands.FileCommands.OpenStandardProject.SetController(this);
                    commands.FileCommands.DocumentSettings.SetController(this);
                    commands.FileCommands.SaveLogsToFile.SetController(this);
                    commands.FileCommands.UpdateLibraryFunctions.SetController(this);
                    commands.SimulatorCommands.StartSimulator.SetController(this);
                    commands.SimulatorCommands.StopSimulator.SetController(this);
                    commands.SimulatorCommands.ResetSimulator.SetController(this);
                    commands.SimulatorCommands.ChangeVariables.SetController(this);
                    commands.SimulatorCommands.SettingsScreen.SetController(this);
                    commands.SimulatorCommands.CalculationTime.SetController(this);
                    commands.SimulatorCommands.CreateScript.SetController(this);
                    commands.SimulatorCommands.SimulatedUnitSettings.SetController(this);
                    commands.SimulatorCommands.ExportSimulatorContent.SetController(this);
                    commands.SimulatorCommands.ImportSimulatorContent.SetController(this);
                    commands.SimulatorCommands.ImportSimulatorSettings.SetController(this);
                    commands.SimulatorCommands.ExportSimulatorSettings.SetController(this);
                    commands.SimulatorCommands.ToggleShowingDeviceSummaries.SetController(this);
                });

            InitializeBindings();
            DisposedComponent.Register(this, PerformForceDispose);
            // The help file path is built from the application base directory, so it does not
            // depend on the current working directory.
            _helpProvider.HelpNamespace = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Brand.Current.GetHelpFileName());
            HelpRequested += Form1_HelpRequested;
            // Subscriptions come last, after the presenter, the panels and the watch command all
            // exist, so handlers never see fields that are still unset.
            _device.CurrentConnectionNameChanged += CurrentDeviceNameChangedHandler;
            _presenter.UpdatesStatusPanelShowing += OnUpdatesStatusPanelShowing;
            _presenter.SimulatorTimeCycleChanged += OnSimulatorTimeCycleChanged;
            _presenter.DocumentAdded += DocumentAddedHandler;
            _presenter.WatchPanelVisibleChanged += OnPresenterWatchPanelVisibleChanged;
            _presenter.ProjectDeviceDescriptionChanged += OnPresenterProjectDeviceDescriptionChanged;
            this._watchPanel.Closed += _watchPanel_Closed;
            // A control's Site is an ISite, which is also a service provider, so property editors
            // in the grid can request services through this site, which holds the project settings
            // repository.
            this.propertyGrid.Site = new PropertyPanelSite(projectSettingsModelRepo);
        }
    }
}

/*
 * State shared by the partial class Form1: the services, presenters, docking panels and status-bar
 * items that its handlers call. Most commands are forwarded to _presenter, while
 * _serializationPresenter, _presenterLibrary and _autosaveActivationService cover files, the macro
 * library and autosave. _device and _connectedDescription describe the relay port and the device
 * found on it, and are read by the port, firmware, information and debugging commands.
 * _closingConfirmed lets the second Close call, made once the closing handler has finished its
 * awaits, go through without asking again.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommandProcessor;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.ProgrammableRelay;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Entities.Commands;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer;
using ProgramRelayFBD.Presenters;
using IDateTimeProvider = ProgramRelayFBD.ApplicationLayer.Simulation.IDateTimeProvider;

namespace ProgramRelayFBD.PresentationLayer
{
    partial class Form1
    {
        /// <summary>
        /// Readonly, so it is assigned only in a constructor of the form.
        /// </summary>
        private readonly IDescriptionItemSerializer _descriptionItemSerializer;
        private CultureInfo _selectedCulture;
        /// <summary>
        /// Passed to the port settings, firmware, device information and online debugging calls;
        /// OnFormClosed removes the handler for its CurrentConnectionNameChanged event.
        /// </summary>
        private Device _device;
        private IDateTimeProvider _simulatorDateTimeProvider;
        private NDockingPanel _variablesPanel;
        private NDockingPanel _watchPanel;
        /// <summary>
        /// Its HelpNamespace is the help file that OnHelp opens.
        /// </summary>
        private HelpProvider _helpProvider;
        private TaskScheduler _currentTaskScheduler;
        private UpdateToolbarService _updateToolbarService;
        private CommandLineParser _commandLineParser;
        private InitializeElementService _initializeElementService;
        private DrawingDocumentRepository _drawingDocumentRepo;
        /// <summary>
        /// Gets an UpdateOldProjectCommand carrying the project's version, but only while
        /// OpenProjectFileAsync is reading a file and the older-version event is raised.
        /// </summary>
        private IUpdateOldProjectCommandProcessor _updateOldProjectCommandProcessor;
        private IMoveFileService _moveFileService;
        private IShowOpenFileDialog _showOpenFileDialog;
        private IGetAvailableFileNameService _getAvailableFileNameService;
        private IMappingParameterRepository _mappingParameterRepo;
        private IEventAggregator _eventAggregator;
        private ICommandProcessor _stContextProcessorProxy;
        private System.IDisposable _stContextRegistration;
        private ProgressViewModel _componentsLibraryProgress;
        /// <summary>
        /// Makes unique macro names and removes macros from both the collection and the library
        /// view.
        /// </summary>
        private LibraryPresenter _presenterLibrary;
        private IShowApplicationSettingsWindowService _showApplicationSettingsWindowService;
        /// <summary>
        /// Settings are applied to a new project and after the settings dialog returns true; it is
        /// stopped before the window may close.
        /// </summary>
        private IAutosaveActivationService _autosaveActivationService;
        private RestartApplicationService _restartApplicationService;
        private UiThreadInvoker _uiThreadInvoker;
        private ProjectInfoProvider _projectInfoProvider;
        private IProjectSnapshotProviderService _projectSnapshotProviderService;
        private ImportComponentToProjectService _importComponentToProjectService;
        private ITruncateNameToMaxLengthService _truncateNameToMaxLengthService;
        /// <summary>
        /// Opens, saves and exports documents; its CanSerialize decides whether closing a modified
        /// tab asks the user first.
        /// </summary>
        private SerializationPresenter _serializationPresenter;
        private NCommandContext _createStFunctionCommandContext;
        private NCommandContext _createStFunctionBlockCommandContext;
        private Dictionary<Control, ActionCommandEx> _clickableStatusPanels;
        private IRunUpdateService _runUpdateService;
        private IStartProcessService _startProcessService;
        private ShowApplicationUpdatesView _showApplicationUpdates;
        private WatchPanelManager _watchPanelManager;
        private IWriteToFileService _writeToFileService;
        private CleanLogFilesService _cleanLogFilesService;
        /// <summary>
        /// The handlers that query UI state check it for null before use.
        /// </summary>
        private FormPresenter _presenter;
        private ImageList _dockManagerImageList;
        private NControlHostCommand _commandDateTime;
        private ClickableStatusPanel panelTimeSimulator;
        /// <summary>
        /// After a project is created or opened, it replaces the commands of the view menu with
        /// those of the dock manager.
        /// </summary>
        private PanelCommandsAgent _panelCommandsController;
        private NCommand _watchPanelCommand;
        private HelloFormPresenter _helloFormPresenter;

        /// <summary>
        /// The device that answers on the port, or null while none does.
        /// </summary>
        private DeviceDescription _connectedDescription;

        private IPopupNotifyService _popupNotifyService;
        private NRichTextLabel statusPanelMessage;
        /// <summary>
        /// Keyed by TypeStatusPanel, so each panel type has at most one colour.
        /// </summary>
        private readonly Dictionary<TypeStatusPanel, ProgressBarColor> _statusPanels = new Dictionary<TypeStatusPanel, ProgressBarColor>();
        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        private NCommand[] _commandsStatusPanel = new NCommand[0];
        /// <summary>
        /// Saved as an int into IndicationPanelState when the window closes.
        /// </summary>
        private VisibledStatusPanel _stateStatusPanels;
        /// <summary>
        /// One instance serves both Show and Hide of the execution order.
        /// </summary>
        private readonly ShowOrderExecutionService _showOrderExecutionService = new ShowOrderExecutionService();

        /// <summary>
        /// The compilation of the program that waits for a pause in editing.
        /// </summary>
        private CancellationTokenSource _updateProgramCancellation;

        /// <summary>
        /// Counts PauseHelloWindow calls that ResumeHelloWindow has not yet matched.
        /// </summary>
        private int _helloWindowPauses;

        /// <summary>
        /// Set once the documents are closed and the poll stopped, so that the window may close.
        /// </summary>
        private bool _closingConfirmed;
    }
}

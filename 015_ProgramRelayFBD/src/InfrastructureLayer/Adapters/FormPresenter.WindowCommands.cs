/*
 * Part of the main form's presenter that opens the application's dialogs and tool windows
 * (component manager, variables table, project properties, port settings, key file) and drives the
 * simulator and the compiler. Each dialog method builds its own graph of presenters and services
 * for one call, shows it, then disposes what it created. Domain event handlers are registered
 * through DomainEvents only for the span of one operation and removed by disposing their
 * registrations. Compilation and simulation steps share _compilationTaskLauncher, which is why
 * switching to simulation cancels compilation first. _updatesStatusPanel is cached across calls,
 * and _isExecutingSimulatorStep is set while a single simulator step runs.
 */
using DomainTemplates;
using MVP;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable.MappingParameters;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.ApplicationLayer.Presenters;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.Entities;
using ProgramRelayFBD.DomainLayer.Entities.Commands;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.OnlineResources;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.InfrastructureLayer.SchemeEditor;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.PresentationLayer.Presenters;
using ProgramRelayFBD.PresentationLayer.Views;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

public sealed partial class FormPresenter : BasePresenter<IFormView>, IConfigurationParameters, IPipeCommands, INotifyPropertyChanged, ISelectVariableService, IProjectSettingsFacade, IDeviceDescriptor, INetworkDevicesInfo, IProjectModifier, IShowingMessage, IMacroesLoader, IMainPresenter, ISchemeDocumentCollection, ISimulationController, IElementEditorPresenter, DomainTemplates.IDomainEventHandler<DeviceTargetWasDeployedEvent>, ILoadVisualizationModuleService
{
	/// <summary>
	/// Builds the whole component manager graph for one showing and then displays it.
	/// </summary>
	internal async Task ShowComponentManager()
	{
		// This one instance is handed to both the online and library presenters, the adapter and
		// the repository load, so all of them report through the same object.
		HidingOuputLogPresenter hidingOuputLogPresenter = new HidingOuputLogPresenter();
		// Each grid gets its own header cell; this one goes to the online presenter and the
		// manager presenter, and headerCell below goes to the library presenter.
		CustomDataGridViewCheckBoxColumnHeaderCell columnHeaderCell = new CustomDataGridViewCheckBoxColumnHeaderCell();
		// Read from the open project rather than from _currentDeviceDescription; it is null when
		// no project document is open.
		DeviceDescription currentDeviceDescription = _view.GetProjectDocument()?.DeviceDescription;
		StyleInProjectSpecification specification = new StyleInProjectSpecification(_moduleVisualization, currentDeviceDescription);
		// The online specification wraps the style specification, so online component checks also
		// take visualization styles for the current device into account.
		OnlineComponentInProjectSpecification onlineSpecification = new OnlineComponentInProjectSpecification(_drawingDocumentRepo, _deviceTemplateRepository, _stFunctionRepo, _stFunctionBlockRepo, specification);
		LoadComponentsFromOnlineBaseService loadComponentsFromOnlineBase = new LoadComponentsFromOnlineBaseService(onlineSpecification, _componentsStatusSynchronizer, _onlineComponentDeserializer, _onlineProxy, _onlineBasePathsProvider);
		LoadOnlineComponentsToProjectService importComponents = new LoadOnlineComponentsToProjectService(_loadFileService, _importComponentToProjectService, _deviceTemplateRepository, _readFileFromServerService, onlineSpecification, _analytics, _metaDataReadersChain, _onlineBasePathsProvider);
		OnlineComponentManagerPresenter onlinePresenter = new OnlineComponentManagerPresenter(columnHeaderCell, hidingOuputLogPresenter, _loadOnlineComponentsToLocalLibrary, loadComponentsFromOnlineBase, importComponents, _displayComponentDataService, currentDeviceDescription);
		CustomDataGridViewCheckBoxColumnHeaderCell headerCell = new CustomDataGridViewCheckBoxColumnHeaderCell();
		// One existsSpecification is shared by the import service, the library presenter, the
		// loaded-components handler and the repository load, so all of them decide "already in
		// project" the same way.
		ComponentMetaDataAlreadyExistsSpecification existsSpecification = new ComponentMetaDataAlreadyExistsSpecification(_drawingDocumentRepo, _deviceTemplateRepository, _stFunctionRepo, _stFunctionBlockRepo, _moduleVisualization, currentDeviceDescription);
		ImportFromLocalLibraryToProjectService service = new ImportFromLocalLibraryToProjectService(_deviceTemplateRepository, _copyFileService, existsSpecification, _importComponentToProjectService);
		ComponentLibraryPresenter libraryPresenter = new ComponentLibraryPresenter(headerCell, hidingOuputLogPresenter, _componentsStatusSynchronizer, _readFromFileService, _metaDataReadersChain, service, _initializeLocalLibraryService, _importComponentsToLocalLibrary, _exportComponentsFromLocalLibraryService, existsSpecification, _removeComponentsService, currentDeviceDescription);
		ComponentManagerPresenter componentManagerPresenter = new ComponentManagerPresenter(onlinePresenter, columnHeaderCell, libraryPresenter, headerCell);
		ComponentManagerAdapter componentManagerAdapter = new ComponentManagerAdapter(_showComponentManager, this, componentManagerPresenter, hidingOuputLogPresenter, _view.Window);
		OnlineComponentLoadedEventHandler componentsLoadedEventHandler = new OnlineComponentLoadedEventHandler(libraryPresenter, existsSpecification);
		// The device templates are loaded before Show, so the library presenter has its content
		// when the window appears.
		await _deviceTemplateRepository.Deserialize(_readFromFileService, _metaDataReadersChain, hidingOuputLogPresenter, existsSpecification);
		await _showComponentManagerService.Show(libraryPresenter, onlinePresenter, componentManagerAdapter, componentsLoadedEventHandler);
	}

	/// <summary>
	/// Opens the variables table for one drawing; textNullablePage is passed through to the
	/// presenter factory and may be null.
	/// </summary>
	internal void ShowVariablesTable(DrawingDocument drawing, string? textNullablePage)
	{
		ConfigVariablesViewModel projectSettings = _sessionConfiguration.VariablesViewConfiguration;
		// ToList makes the pages exist before the presenter is created, so the finally block can
		// dispose the same instances.
		List<IVariablesTablePage> pages = new DefaultTablePagesFactory(this, _projectSettingsModelRepo).Create(drawing).ToList();
		VariableInfoManager variableInfoManager = drawing.ManagerInfoVariables;
		NetworkVariableExtensionPanelPresenter networkVariableExtensionPanelPresenter = new NetworkVariableExtensionPanelPresenter(new ValidateTextByCodePageService(_currentDeviceDescription.CodePage));
		UpdateCatalogSectionService updateCatalogSectionService = new UpdateCatalogSectionService(drawing.ManagerInfoVariables);
		AddArrayElementService addArrayElementService = new AddArrayElementService(drawing, updateCatalogSectionService);
		DeleteVariableService deleteVariableService = new DeleteVariableService(drawing.ManagerInfoVariables);
		ChangeArrayRangeService changeArrayRangeService = new ChangeArrayRangeService(drawing.ManagerInfoVariables, _variableReferenceService, addArrayElementService, deleteVariableService, new ArrayRangeParser());
		ChangeArrayElementTypeService changeArrayElementTypeService = new ChangeArrayElementTypeService(drawing.ManagerInfoVariables, _variableReferenceService);
		ArrayVariableExtensionPanelPresenter arrayVariableExtensionPanelPresenter = new ArrayVariableExtensionPanelPresenter(_currentDeviceDescription, changeArrayRangeService, changeArrayElementTypeService);
		// The presenter is disposed when the using block ends, which is after the pages and
		// handler registrations have been disposed in the finally block.
		using (ManagerVariablesPresenter managerVariablesPresenter = CreateManagerVariablesPresenter(pages, null, textNullablePage, variableInfoManager, networkVariableExtensionPanelPresenter, arrayVariableExtensionPanelPresenter, projectSettings))
		{
			RemoteVariableModelRepository remoteVariableModelRepo = new RemoteVariableModelRepository(_projectSettingsModelRepo);
			// All four sources are lazy iterators; ToList forces every DomainEvents registration
			// to happen now, before Show, and keeps the handles so each one can be disposed
			// afterwards.
			List<IDisposable> registrations = RegisterIsLockedWithPasswordChangedEvent(drawing).Concat(RegisterVariableEventHandlers(remoteVariableModelRepo, drawing, networkVariableExtensionPanelPresenter, managerVariablesPresenter)).Concat(RegisterVariableChangeHandlers(drawing)).Concat(RegisterSlaveDeviceChangeHandlers())
				.ToList();
			// Handlers stay registered only while Show runs; the finally block removes them and
			// disposes the pages even when Show throws.
			try
			{
				_showVariablesManager.Show(managerVariablesPresenter, _variableReferenceService, projectSettings, _view.Window);
			}
			finally
			{
				pages.ForEach(delegate(IVariablesTablePage item)
				{
					item.Dispose();
				});
				registrations.ForEach(delegate(IDisposable item)
				{
					item.Dispose();
				});
			}
		}
	}

	/// <summary>
	/// Builds the toolbar button that toggles the watch panel.
	/// </summary>
	internal NCommand CreateWatchPanelCommand()
	{
		// BeginGroup starts a new group, so a separator comes before this button.
		NCommand nCommand = new NCommand(new NCommandProperties
		{
			BeginGroup = true,
			TooltipText = Resources.WatchPanelTitle
		});
		nCommand.Properties.ImageInfo.Image = Resources.Watch_24;
		nCommand.Click += OnWatchPanelCommandClick;
		return nCommand;
	}

	/// <summary>
	/// Compilation is cancelled before the mode switch, because simulation and compilation both go
	/// through _compilationTaskLauncher.
	/// </summary>
	internal async Task SwitchSimulationMode(Form1 form)
	{
		await CancelCompilationTask();
		// The mode switch runs inside the ST simulation scope; disposing the scope ends it once
		// the switch completes or throws.
		using (StartToSimulateStComponents())
		{
			await TaskExtensions.WithAggregatedExceptions(MainFormState.HandleSwitchModeSimulator(form));
		}
	}

	/// <summary>
	/// Puts the form into simulator mode: debug settings are selected, the status text is cleared
	/// and the simulator toolbar is shown.
	/// </summary>
	internal void PrepareFormForSimulatorMode()
	{
		_view.SelectElement(GetDebugSettingsViewModel());
		_view.ResetStatusMessage();
		// The stored watch panel visibility is restored only when a scheme view is active; other
		// views leave WatchPanelVisible unchanged.
		if (_view.GetActiveView() is ISchemeView)
		{
			WatchPanelVisible = ConfigApplication.Instance.WatchPanelVisible;
		}
		_view.DisableSimulateModeMenu();
		_view.GetToolbarByName("toolbarSimulator")?.Show();
		// The variables panel switches to the empty context menu state while simulating.
		VariablesPanelPresenter.ChangeContextMenuToolState(EmptyVariableListContextMenuToolState.Instance);
	}

	/// <summary>
	/// A null view is rejected with InvalidOperationException rather than ArgumentNullException;
	/// PauseSimulation and StopSimulation below do the same.
	/// </summary>
	internal void StartSimulation(IViewSimulation viewSimulation)
	{
		if (viewSimulation == null)
		{
			throw new InvalidOperationException();
		}
		viewSimulation.StartRuntimeModeSimulator();
	}

	internal void PauseSimulation(IViewSimulation viewSimulation)
	{
		if (viewSimulation == null)
		{
			throw new InvalidOperationException();
		}
		viewSimulation.PauseSimulator();
	}

	internal async Task StopSimulation(IViewSimulation viewSimulation)
	{
		if (viewSimulation == null)
		{
			throw new InvalidOperationException();
		}
		// The reset runs inside the same ST simulation scope as SwitchSimulationMode.
		using (StartToSimulateStComponents())
		{
			await TaskExtensions.WithAggregatedExceptions(viewSimulation.ResetSimulator(_view));
		}
	}

	/// <summary>
	/// _isExecutingSimulatorStep is true only while one step runs, and the finally block clears it
	/// even when the step throws.
	/// </summary>
	internal async Task RunOneSimulationStepOnly(IViewSimulation viewSimulation)
	{
		_isExecutingSimulatorStep = true;
		try
		{
			await TaskExtensions.WithAggregatedExceptions(viewSimulation.RunSimulateStep());
		}
		finally
		{
			_isExecutingSimulatorStep = false;
		}
	}

	/// <summary>
	/// Port settings may be opened only in DefaultMainFormState; any other state, such as
	/// simulation, throws InvalidOperationException.
	/// </summary>
	internal DialogResult ShowPortSettings(Device device, IWin32Window owner)
	{
		if (!(_mainFormState is DefaultMainFormState))
		{
			throw new InvalidOperationException();
		}
		using SettingSerialPort settingPort = new SettingSerialPort(device, _mainFormState);
		return settingPort.ShowDialog(owner);
	}

	/// <summary>
	/// Builds the updates button on the first call and caches it in _updatesStatusPanel.
	/// </summary>
	internal NButton GetUpdatesStatusPanel(IShowApplicationUpdatesView showApplicationUpdates, IWin32Window owner)
	{
		// Later calls return the cached button, so the showApplicationUpdates and owner captured
		// by the first call stay in use and later arguments are ignored.
		if (_updatesStatusPanel == null)
		{
			// The resource is turned into an icon handle and back into a bitmap to get the image
			// for the button.
			Bitmap image = Icon.FromHandle(Resources.Updater_16.GetHicon()).ToBitmap();
			NButton updatesStatusPanel = new NButton
			{
				Image = image,
				ImageAlign = ContentAlignment.MiddleCenter,
				Dock = DockStyle.Fill,
				Margin = new Padding(0),
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink
			};
			updatesStatusPanel.ButtonProperties.TooltipInfo.ContentText = Resources.String667;
			updatesStatusPanel.MouseClick += delegate(object _, MouseEventArgs args)
			{
				// Only a left click opens the updates view; other mouse buttons do nothing.
				if (args.Button == MouseButtons.Left)
				{
					showApplicationUpdates.Show(owner);
				}
			};
			_updatesStatusPanel = updatesStatusPanel;
		}
		return _updatesStatusPanel;
	}

	/// <summary>
	/// False for a null panel, for a panel with no command in the dictionary, or when its command
	/// cannot execute.
	/// </summary>
	internal bool IsStatusPanelClickable(Control panel, Dictionary<Control, ActionCommandEx> commands)
	{
		return panel != null && commands.TryGetValue(panel, out var value) && value.CanExecute();
	}

	/// <summary>
	/// Brings the canvas to the given node, opening the node's document first when it is not the
	/// active view.
	/// </summary>
	public async Task ScrollCanvasToNode(NModel node)
	{
		if (node == null)
		{
			throw new ArgumentNullException("node");
		}
		// If the active view is not a drawing view (for example an ST editor), the call does
		// nothing.
		if (!(_view.GetActiveView() is NDrawingView nDrawingView))
		{
			return;
		}
		NDrawingDocument drawing = node.Drawing;
		if (drawing == null)
		{
			return;
		}
		// When the node belongs to a different drawing than the active view, that drawing is
		// opened or activated by its UniqueId and its main view is used instead.
		NDrawingView mainView = drawing.GetMainView();
		if (nDrawingView != mainView)
		{
			try
			{
				mainView = (NDrawingView)((IViewPanel)(await TaskExtensions.WithAggregatedExceptions(GetOpenDocumentAsync(drawing.UniqueId, delegate(string message)
				{
					// Messages raised while opening the document are shown in an exclamation box
					// owned by the main window.
					MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, _view.Window, null, null);
				}))).Client).GetMainView();
			}
			catch (AggregateException e)
			{
				// Errors that HandleMacroEditError reports as handled end the call quietly; any
				// other error is rethrown.
				if (!HandleMacroEditError(e))
				{
					throw;
				}
				return;
			}
		}
		// Reached only if neither the node's drawing nor the reopened panel gives a main view.
		if (mainView == null)
		{
			throw new InvalidOperationException();
		}
		try
		{
			// The wait cursor is shown while scrolling, and the finally block always restores the
			// default cursor.
			mainView.Cursor = Cursors.WaitCursor;
			mainView.ScrollClientRectangleToNode(node.UniqueId);
		}
		catch (ElementNotFoundException)
		{
			// A missing element in an unsaved, modified document is reported to the user with the
			// node and the document name; in an unmodified document the exception is rethrown.
			if (mainView.Document.IsModified)
			{
				// The document is cast to Macro to get its name, so this branch expects the main
				// view's document to be a Macro.
				MessageBoxEx.Show(string.Format(Resources.ScrollingToModifiedElementFailed, node, ((Macro)mainView.Document).DocumentName), Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, _view.Window, null, null);
				return;
			}
			throw;
		}
		finally
		{
			mainView.Cursor = Cursors.Default;
		}
	}

	internal NUIDocument? FindAmongOpenedDocuments(Guid documentId)
	{
		return _view.DockManager.DocumentManager.Documents.FindAmongOpenedDocuments(documentId);
	}

	/// <summary>
	/// Maps every open document to its main view's document; tabs that are not view panels, or that
	/// have no main view, give null, so filter must accept null.
	/// </summary>
	internal IEnumerable<IDocument> FindAmongOpenedDocuments(Func<IDocument, bool> filter)
	{
		return _view.DockManager.DocumentManager.Documents.Select((NUIDocument doc) => (doc.Client as IViewPanel)?.GetMainView()?.Document).Where(filter);
	}

	/// <summary>
	/// Closes the first open tab whose main view shows the Macro with this id; if there is none,
	/// nothing happens.
	/// </summary>
	internal void CloseMacroDocument(Guid documentId)
	{
		NUIDocument nUIDocument = _view.DockManager.DocumentManager.Documents.Where(delegate(NUIDocument item)
		{
			IViewPanel viewPanel = item.Client as IViewPanel;
			if (viewPanel == null)
			{
				return false;
			}
			Macro macro = viewPanel.GetMainView()?.Document as Macro;
			if (macro == null)
			{
				return false;
			}
			return macro.UniqueId.Equals(documentId);
		}).FirstOrDefault();
		if (nUIDocument != null)
		{
			// The tab is made active first because the manager closes only the active document.
			_view.DockManager.DocumentManager.ActiveDocument = nUIDocument;
			_view.DockManager.DocumentManager.CloseActiveDocument();
		}
	}

	/// <summary>
	/// Returns null, not an empty list, when there are no add-on commands.
	/// </summary>
	internal async Task<IList<NCommand>> GetAddOnsCommand()
	{
		IList<NCommand> commands = await TaskExtensions.WithAggregatedExceptions(GetAddOnCommands(_view.Window));
		if (commands.Count == 0)
		{
			return null;
		}
		// Only the first command starts a group, so one separator sits before the whole add-on
		// block.
		commands[0].Properties.BeginGroup = true;
		return commands;
	}

	/// <summary>
	/// False when no project is open or the project has no key file name.
	/// </summary>
	public bool HasProjectProgramKeyFile()
	{
		DrawingDocument projectDocument = _view.GetProjectDocument();
		if (projectDocument == null)
		{
			return false;
		}
		return !string.IsNullOrEmpty(projectDocument.ProtectKeyFileName);
	}

	/// <summary>
	/// Throws InvalidOperationException without an open project; HasProjectProgramKeyFile can be
	/// checked first, because an empty name is passed on to the reader unchanged.
	/// </summary>
	public uint GetProgramKeyValueFromFile()
	{
		string protectKeyFileName = (_view.GetProjectDocument() ?? throw new InvalidOperationException()).ProtectKeyFileName;
		return _programKeyReader.ReadProgramKeyValue(protectKeyFileName);
	}

	public DeviceDescription GetDeviceDescription()
	{
		return _currentDeviceDescription;
	}

	/// <summary>
	/// Shows the key file dialog modally and returns the name from its view model.
	/// </summary>
	internal string CreateKeyFile(IWin32Window owner)
	{
		KeyFileViewModel keyFile = new KeyFileViewModel();
		using (KeyFileView keyFileView = new KeyFileView(keyFile))
		{
			keyFileView.ShowDialog(owner);
		}
		// The name is read whatever the dialog returned, so the caller gets whatever the view
		// model holds after the dialog closes.
		return keyFile.KeyFileName;
	}

	/// <summary>
	/// A null owner falls back to the main window, and every box uses the application title.
	/// </summary>
	public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window? owner = null, IHyperLinkProcessor? hyperLinkProcessor = null, string? footer = null)
	{
		return MessageBoxEx.Show(text, Brand.Current.AppTitle, buttons, image, owner ?? _view.Window, hyperLinkProcessor, footer);
	}

	public void ShowNotification(string title, string message, Image? image)
	{
		// The message item is built with no third argument, and true is passed to the popup
		// service along with the optional image.
		MessageItem messageItem = new MessageItem(title, message, null);
		_view.PopupNotifyService.ShowSystemMessage(messageItem, true, image);
	}

	public void ShowErrorMessageWithDetails(Exception exception, IWin32Window? owner = null)
	{
		MessageBoxEx.ShowBaseErrorWithDetails(exception, Brand.Current.AppTitle, null, owner ?? _view.Window, JalmenexSystemImages.Exclamation);
	}

	internal void UpdateUserProgram()
	{
		_view.SetNeedUpdateProgram();
	}

	/// <summary>
	/// The pages are produced lazily by CreatePages when the presenter enumerates them.
	/// </summary>
	internal void ShowProjectProperties()
	{
		using ProjectPropertiesView projectPropertiesView = new ProjectPropertiesView(new ProjectPropertiesPresenter(CreatePages()));
		projectPropertiesView.ShowDialog(_view.Window);
	}

	/// <summary>
	/// The project information page always comes first; the algorithm page is added only when the
	/// repository holds an AlgorithmPropertiesModel.
	/// </summary>
	private IEnumerable<IProjectPropertyPage> CreatePages()
	{
		yield return _projectPropertyPageFactory.CreateProjectInformationView(this);
		if (_projectSettingsModelRepo.GetOnlyOneModel<AlgorithmPropertiesModel>() != null)
		{
			// The last presenter argument tells whether the current device satisfies the
			// containers version 2 specification.
			yield return _projectPropertyPageFactory.CreateAlgorithmPropertiesView(new AlgorithmPropertiesPresenter(new ChangeAlgorithmPropertiesService(_projectSettingsModelRepo), new GenerateAlgorithmPropertiesViewModelService(_projectSettingsModelRepo), new DeviceContainersVer2Specification().IsSatisfied(_currentDeviceDescription)));
		}
	}

	/// <summary>
	/// Submits a task that completes at once with false through CancelPreviousTaskAndRunNext, so
	/// the previous task is replaced without starting any new compile work.
	/// </summary>
	internal Task CancelCompilationTask()
	{
		return _compilationTaskLauncher.CancelPreviousTaskAndRunNext(() => Task.FromResult(result: false), null);
	}

	internal Task<TResult> RunCompilationTask<TResult>(Func<Task<TResult>> task, CancellationTokenSource? cancellation = null)
	{
		return _compilationTaskLauncher.CancelPreviousTaskAndRunNext(task, cancellation);
	}

	/// <summary>
	/// While the step runs, build-started events for ST functions and function blocks are sent to
	/// the ST simulator; the union registration removes both handlers when the step ends.
	/// </summary>
	public async Task RunSimulationStep(Func<Task> task, CancellationTokenSource? cancellation)
	{
		using (DomainEvents.RegisterHandler(delegate(FunctionBuildingStartedEvent ev)
		{
			_stComponentSimulator.RunStep(ev.Element, ev.Program);
		}).Union(DomainEvents.RegisterHandler(delegate(FunctionBlockBuildingStartedEvent ev)
		{
			_stComponentSimulator.RunStep(ev.Element, ev.Program);
		})))
		{
			// The step goes through the same launcher as compilation, so it takes the place of any
			// task still pending there.
			await TaskExtensions.WithAggregatedExceptions(_compilationTaskLauncher.CancelPreviousTaskAndRunNext(task, cancellation));
		}
	}

	/// <summary>
	/// Runs one compilation and returns when it finishes or when the token is cancelled, whichever
	/// happens first.
	/// </summary>
	internal async Task RunCompilerWithCancellation(BaseCompiler compiler, CancellationToken cancellationToken)
	{
		// This source completes only through the token callback below and lets the wait end on
		// cancellation even if RunAsync does not react to the token.
		TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
		CompiledProgramNetworkRepository stRepo = new CompiledProgramNetworkRepository();
		StFunctionBuildingStartedEventHandler functionHandler = new StFunctionBuildingStartedEventHandler(_stFunctionRepo, stRepo);
		StFunctionBlockBuildingStartedEventHandler functionBlockHandler = new StFunctionBlockBuildingStartedEventHandler(_stFunctionBlockRepo, stRepo, _standardFunctionBlockRepo);
		MemorySizeUsedEventHandler memorySizeHandler = new MemorySizeUsedEventHandler(_statusPanelIndicatorsPresenter);
		using DomainEvents.DomainEventRegistrationRemover registrationRemover = StartToAnalizeStComponents(functionHandler, functionBlockHandler, stRepo, DomainEvents.RegisterHandler<MemorySizeUsedChangedEvent>(memorySizeHandler.Handle).Union(DomainEvents.RegisterAsyncHandler<CompilationCompletedEvent>(HandleCompilationCompletedEvent)).Union(DomainEvents.RegisterHandler<AllowedRequestCountWasExceededEvent>(delegate
		{
			// Exceeding the allowed request count turns into a CompilerException raised from
			// inside the event dispatch.
			throw new CompilerException(Resources.Master_AllowedRequestCountWasExceeded.FromHtml());
		})));
		// The compiler writes into this in-memory stream, and the stream is discarded afterwards;
		// the results reach the program through the events handled above.
		using (MemoryStream stream = new MemoryStream())
		{
			using (cancellationToken.Register(delegate
			{
				taskSource.SetCanceled();
			}))
			{
				Task<ProgramItem> runTask = compiler.RunAsync(stream, null, cancellationToken);
				// The inner await gets whichever task finished first, and the outer await then
				// observes its result, so a failed or cancelled winner ends the method with that
				// error.
				await TaskExtensions.WithAggregatedExceptions(await Task.Factory.WhenAny(runTask, taskSource.Task));
			}
		}
	}

	/// <summary>
	/// An iterator: each handler is registered only when the caller enumerates up to its yield, and
	/// every yielded handle must be disposed to remove it.
	/// </summary>
	private IEnumerable<IDisposable> RegisterVariableEventHandlers(
		RemoteVariableModelRepository remoteVariableModelRepo,
		DrawingDocument drawing,
		NetworkVariableExtensionPanelPresenter networkVariableExtensionPanelPresenter,
		ManagerVariablesPresenter variablesPresenter)
	{
		// Removals of variable references from visualization are forwarded to the event aggregator
		// as VariableReferenceRemoved messages.
		yield return DomainEvents.RegisterHandler<VariableReferenceFromVisualizationRemovedEvent>(ev =>
			this._eventAggregator.Publish(new ProgramRelayFbd.Messages.Events.VariableReferenceRemoved(ev.TargetUniqueId, ev.VariableUniqueId)));
		yield return DomainEvents.RegisterHandler<VariableAsCommandReferenceFromVariableRemovedEvent>(
			new VariableReferenceEventHandler(remoteVariableModelRepo).Handle);

		// Devices whose family is not containers version 2 get only the two handlers above and no
		// network variable handling.
		if (this._currentDeviceDescription.DeviceFamily.VersionContainers != 2)
			yield break;

		// The path provider reads the catalog of this drawing's variables, so the network handlers
		// work on this drawing only.
		var pathProvider = new VariableParameterPathProvider(drawing.ManagerInfoVariables.Catalog);
		var networkVariableEventsHandler = new NetworkVariableEventsHandler(this._mappingParameterRepository,
			new ValidateTextByCodePageService(this._currentDeviceDescription.CodePage), pathProvider,
			this._truncateNameToMaxLengthService);
		yield return DomainEvents.RegisterHandler<NetworkVariableAddedEvent>(networkVariableEventsHandler.Handle);
		yield return DomainEvents.RegisterHandler<NetworkVariableRemovedEvent>(networkVariableEventsHandler.Handle);
		yield return DomainEvents.RegisterHandler<NetworkVariableDuplicatedEvent>(networkVariableEventsHandler.Handle);
		yield return DomainEvents.RegisterHandler<NetworkVariableChangedCatalogEvent>(networkVariableEventsHandler.Handle);

		// Changes to default values and types go to the network extension panel, the mapping
		// parameters and the open variables presenter.
		var variableEventsHandler = new VariableEventsHandler(networkVariableExtensionPanelPresenter,
			this._mappingParameterRepository, variablesPresenter);
		yield return DomainEvents.RegisterHandler<VariableDefaultValueChangedEvent>(variableEventsHandler.Handle);
		yield return DomainEvents.RegisterHandler<Jalmenex.ProgrammableRelay.Events.VariableTypeChangedEvent>(variableEventsHandler.Handle);
	}

	/// <summary>
	/// The handlers that keep the table in step with the password locks of the scheme's
	/// components. No event of the program tells of such a change while the table is open, so the
	/// sequence is empty.
	/// </summary>
	private IEnumerable<IDisposable> RegisterIsLockedWithPasswordChangedEvent(DrawingDocument drawing)
	{
		return Enumerable.Empty<IDisposable>();
	}
}

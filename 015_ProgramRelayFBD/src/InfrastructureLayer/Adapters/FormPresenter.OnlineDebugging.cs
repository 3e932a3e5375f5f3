/*
 * Lets the user pick a variable from a table dialog, switches a scheme into and out of online
 * debugging with a device, runs undo and redo, creates a project for a device, shows and hides
 * document tabs, and moves an open project to another device by transition rules. Most operations
 * register domain event handlers just before their work and dispose them right after it, so the
 * handlers react only to events raised during that operation. Online debugging first stops device
 * polling, enables the debug mode and then attaches the scheme, while device events watch the
 * session. Any failure or device event leads to DisableOnlineDebugMode, which restores the form
 * state, the screens manager and polling. The main form state object, the per-document event
 * registrations and the current document view are shared across these methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommandProcessor;
using static DomainTemplates.DomainEvents;
using Microsoft.Win32;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.UI;
using Nevron.UI.WinForm;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Ninject;
using Ninject.Parameters;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.Settings;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging.Events;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer.Specifications;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using System.Collections.Immutable;
using ProgramRelayFBD.InfrastructureLayer.SchemeEditor;
using System.Windows.Forms.Integration;
using Jalmenex.ExternalInterfaces;
using MessageBox =  Jalmenex.MessageBox.MessageBoxEx;
using System.ServiceProcess;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using Jalmenex.ExternalInterfaces.DomainEvents;
using Jalmenex.OnlineDebugOpenHost;
using Jalmenex.ProgrammableRelay;
using Jalmenex.General.Interfaces;


namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
	/// <summary>
	/// FormPresenter
	/// </summary>
	public sealed partial class FormPresenter : MVP.BasePresenter<IFormView>, ProgramRelayFBD.IConfigurationParameters, IPipeCommands, INotifyPropertyChanged, ISelectVariableService, IProjectSettingsFacade, Jalmenex.ExternalInterfaces.IDeviceDescriptor, ProgramRelayFBD.DomainLayer.Interfaces.INetworkDevicesInfo, Jalmenex.ExternalInterfaces.IProjectModifier, Jalmenex.ExternalInterfaces.IShowingMessage, ProgramRelayFBD.DomainLayer.Interfaces.IMacroesLoader, IMainPresenter, ISchemeDocumentCollection, ISimulationController, IElementEditorPresenter, IDomainEventHandler<DeviceTargetWasDeployedEvent>, ILoadVisualizationModuleService
	{
		/// <summary>
		/// SelectVariableFromTable
		/// </summary>
		public VariableInfoBaseDecorator SelectVariableFromTable
			(IEnumerable<IVariablesTablePage> pages, BaseVariableInfo currentVariableInfo, DrawingDocument drawingDocument, string textNullablePage, IWin32Window owner = null)
		{
			// Every service built below gets this same manager, so the dialog, the array panels
			// and deletions all work on one set of variables of the document.
			VariableInfoManager managerInfoVariables = drawingDocument.ManagerInfoVariables;

			// The network panel checks typed text against the code page of the current device.
			NetworkVariableExtensionPanelPresenter networkVariableExtensionPanelPresenter = new NetworkVariableExtensionPanelPresenter(new ProgramRelayFBD.ApplicationLayer.Services.ValidateTextByCodePageService(_currentDeviceDescription.CodePage));
			var updateCatalogSectionService = new UpdateCatalogSectionService(drawingDocument.ManagerInfoVariables);
			var addArrayElementService = new AddArrayElementService(drawingDocument, updateCatalogSectionService);
			var deleteVariableService = new DeleteVariableService(drawingDocument.ManagerInfoVariables);

			// The range service gets the add-element and delete services and a range parser, all
			// working on the same manager as the dialog.
			var changeArrayElementsCountService = new ChangeArrayRangeService
				(
				drawingDocument.ManagerInfoVariables,
				_variableReferenceService,
				addArrayElementService,
				deleteVariableService,
				new ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.ArrayRangeParser()
				);

			var changeArrayElementTypeService = new ChangeArrayElementTypeService(drawingDocument.ManagerInfoVariables, _variableReferenceService);

			ProgramRelayFBD.ApplicationLayer.ProjectSession.ConfigVariablesViewModel configVariablesViewModel = _sessionConfiguration.VariablesViewConfiguration;

			// The presenter is disposed after the finally block below has removed the handlers.
			using (var presenter = CreateManagerVariablesPresenter(pages,
				currentVariableInfo, textNullablePage, managerInfoVariables, networkVariableExtensionPanelPresenter,
				new ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.ArrayVariableExtensionPanelPresenter(_currentDeviceDescription,
				changeArrayElementsCountService, changeArrayElementTypeService), configVariablesViewModel))
			{
				// ToList is needed: RegisterChangeCatalogHandlers is an iterator, so its handler
				// is registered only when the sequence is enumerated, and without it nothing would
				// be registered before the dialog opens.
				List<IDisposable> eventRegistrations = RegisterChangeCatalogHandlers(drawingDocument).Concat(RegisterVariableChangeHandlers(drawingDocument)).ToList();
				try
				{
					// With no owner given, the main window owns the dialog.
					var result = _showVariablesManager.SelectVariable(presenter, _variableReferenceService, configVariablesViewModel, owner ?? _view.Window);
					// The program is marked for update after the dialog closes, both on a result
					// and on cancellation, because the user may have edited variables either way.
					_view.SetNeedUpdateProgram();

					return result;
				}
				catch (OperationCanceledException)
				{
					_view.SetNeedUpdateProgram();
					throw;
				}
				finally
				{
					// Handlers are removed in every outcome, so they never outlive the dialog.
					eventRegistrations.ForEach(item => item.Dispose());
				}
			}
		}

		/// <summary>
		/// SelectVariableFromCurrentDocument
		/// </summary>
		public VariableInfoBaseDecorator SelectVariableFromCurrentDocument(BaseVariableInfo currentVariableInfo, string textNullablePage, IWin32Window owner, ITablePagesFactory pagesFactory = null)
		{
			// Only a drawing document can supply the table; no active view, or a view of another
			// document kind, gives InvalidOperationException.
			DrawingDocument drawingDocument = _view.GetActiveView()?.Document as DrawingDocument;

			if (drawingDocument == null)
			{
				throw new InvalidOperationException();
			}

			// Without a factory the default one builds the pages from this presenter and the
			// project settings.
			ITablePagesFactory factory = pagesFactory
				?? new DefaultTablePagesFactory(this, _projectSettingsModelRepo);

			return SelectVariableFromTable(factory.Create(drawingDocument),
					currentVariableInfo, drawingDocument, textNullablePage, owner);
		}

		public VariableInfoBaseDecorator SelectVariableFromProjectDocument(IEnumerable<IVariablesTablePage> pages, BaseVariableInfo currentVariableInfo, string textNullablePage, IWin32Window owner)
		{
			// Unlike the other entry points, this one requires a current variable.
			if (currentVariableInfo == null)
			{
				throw new ArgumentNullException(nameof(currentVariableInfo));
			}

			// First throws InvalidOperationException when there are no scheme documents.
			return SelectVariableFromTable(
				pages,
				currentVariableInfo,
				//  В пределах одного проекта, документ один, он же проектный.
				GetSchemeDocuments().First(),
				textNullablePage,
				owner);
		}

		/// <summary>
		/// Each call gets its own token source, which is handed to the launcher together with the
		/// work, so the launcher can cancel the work it started for an earlier call.
		/// </summary>
		internal async Task UpdateProgramWithDelayAsync(Func<CancellationToken,Task> callback, int timeout)
		{
			if (callback == null)
			{
				throw new ArgumentNullException(nameof(callback));
			}

			using CancellationTokenSource compileCancelattion = new CancellationTokenSource();
			var cancellationToken = compileCancelattion.Token;

			// A timeout of 0 runs the callback directly; any other value, for example 500, goes
			// through the task manager with that delay and the same token.
			if (timeout == 0)
			{
				await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(()=>callback(cancellationToken), compileCancelattion).WithAggregatedExceptions();
				return;
			}

			await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(() => _updatingProgramTaskManager.StartTaskWithDelay(callback, timeout, cancellationToken), compileCancelattion).WithAggregatedExceptions();
		}

		public IVariablePageFactory CreateVariablePageFactory(DrawingDocument drawingDocument)
		{
			// Column widths come from the session's saved view configuration.
			return _showViewServices.GetVariablePageFactory(drawingDocument, _sessionConfiguration.VariablesViewConfiguration.PageWithColumnsWidth, this);
		}

		public IVariablePageFactory CreateVariablePageFactoryByProject()
		{
			return CreateVariablePageFactory(_view.GetProjectDocument());
		}

		public void ChangeMainFormState(MainFormStates.BaseMainFormState newState)
		{
			// Later enable and disable calls hand their form changes to this state object.
			_mainFormState = newState;
		}

		public async Task EnableOnlineDebugMode(IOnlineDebuggingSchemeView debuggingSchemeView, Device device)
		{
			if (debuggingSchemeView == null)
			{
				throw new ArgumentNullException(nameof(debuggingSchemeView));
			}

			// The form state switches first and the screens manager is stopped;
			// DisableOnlineDebugMode reverses both.
			_mainFormState.HandleEnableOnlineDebugMode(_view);
			VisualizationModule?.DisableScreenManager();

			// One source is shared by the start dialog presenter, the enable call and the attach,
			// so cancelling in the start dialog stops all of them.
			using var cancellation = new CancellationTokenSource();

			// A fresh repository per session, filled by the two ST handlers while the program is
			// built for debugging.
			var compiledProgramNetworkRepo = new CompiledProgramNetworkRepository();
			var stFunctionEventHandler = new StFunctionBuildingStartedEventHandler(_stFunctionRepo, compiledProgramNetworkRepo);
			var stFunctionBlockEventHandler = new StFunctionBlockBuildingStartedEventHandler(_stFunctionBlockRepo, compiledProgramNetworkRepo, _standardFunctionBlockRepo);

			// These registrations, including the memory size and compilation completed handlers,
			// live until this method returns.
			using var registration = StartToAnalizeStComponents(stFunctionEventHandler,
				stFunctionBlockEventHandler,
				compiledProgramNetworkRepo,
				RegisterHandler<MemorySizeUsedChangedEvent>(new MemorySizeUsedEventHandler(_statusPanelIndicatorsPresenter).Handle)
				.Union(RegisterAsyncHandler<CompilationCompletedEvent>(
					HandleCompilationCompletedEvent)));
			try
			{
				// Polling is stopped before the debug transport takes the device;
				// DisableOnlineDebugMode restarts it.
				await _pollDeviceService.StopPollingDevices().WithAggregatedExceptions();
				await _onlineDebuggingService.EnableOnlineDebugModeAsync(debuggingSchemeView, _debuggingSettings, stFunctionEventHandler,
					stFunctionBlockEventHandler, _debuggingTransportFactory.CreateByDevice(device),
					new OnlineDebugging.StartOnlineDebugPresenter(_showStartOnlineDebugView, _view.Window, cancellation), cancellation).WithAggregatedExceptions();
				// The attach runs through the compilation launcher with the same cancellation
				// source as the other steps.
				await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(() => StartOnlineDebug(debuggingSchemeView, cancellation.Token), cancellation).WithAggregatedExceptions();
				// Warnings from building are shown only after the debugging has started.
				ShowDiagnosticFormWithLog();
			}
			catch (AggregateException exception)
			{
				// Every handled failure first leaves debug mode, restoring the form and polling.
				DisableOnlineDebugMode(debuggingSchemeView);

				// A debug command error shows the program-disabled message and cancellation stays
				// silent; both end normally. A domain error shows its message and any other error
				// its full text, then both become OperationCanceledException for the caller.
				switch (exception.Flatten().GetBaseException())
				{
					case DebugCommandException:
						MessageBox.Show(Properties.Resources.OnlineDebug_ProgramIsDisabled, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Error, _view.Window);
						break;

					case OperationCanceledException:
						break;

					case ProgramRelayFBD.DomainLayer.OnlineDebugging.OnlineDebuggingException domainException:
						MessageBox.Show(domainException.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, _view.Window);
						throw new OperationCanceledException();

					default:
						MessageBox.Show(exception.Flatten().GetBaseException().ToString(), Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, _view.Window);
						throw new OperationCanceledException();
				}
			}
		}

		public void DisableOnlineDebugMode(IOnlineDebuggingSchemeView debuggingSchemeView)
		{
			if (debuggingSchemeView == null)
			{
				throw new ArgumentNullException(nameof(debuggingSchemeView));
			}

			// The service leaves debug mode first, then the form state and the screens manager are
			// restored.
			_onlineDebuggingService.DisableOnlineDebugMode(debuggingSchemeView);
			_mainFormState.HandleDisableOnlineDebugMode(_view);

			VisualizationModule?.EnableScreenManager();

			// Polling restarts without being awaited; if it faults, the exception text goes to the
			// view's error message.
			_pollDeviceService.StartPollingDevices()
				.ContinueWith(t => _view.SetErrorMessage(t.Exception.ToString()), TaskContinuationOptions.OnlyOnFaulted);
		}

		public void HideDocumentTab(NUIDocument tab)
		{
			var documentManager = _view.DockManager.DocumentManager;
			// Events are suspended while the tab is removed, with an empty DocumentClosed handler
			// attached only for that removal.
			documentManager.SuspendEvents();
			void OnHiddenDocumentClosed(object sender, DocumentEventArgs args) { }
			documentManager.DocumentClosed += OnHiddenDocumentClosed;
			documentManager.RemoveDocument(tab);
			documentManager.ResumeEvents();
			documentManager.DocumentClosed -= OnHiddenDocumentClosed;
		}

		public void ShowDocumentTab(NUIDocument tab)
		{
			var documentManager = _view.DockManager.DocumentManager;
			// A tab that is already shown is left alone.
			if (Array.IndexOf(documentManager.Documents, tab) >= 0)
			{
				return;
			}

			documentManager.SuspendEvents();
			// The previously active document is restored after adding, so showing a tab does not
			// switch the user to it.
			var currentDocument = documentManager.ActiveDocument;

			documentManager.AddDocument(tab);
			documentManager.ActiveDocument = currentDocument;
			documentManager.ResumeEvents();
		}

		private async Task StartOnlineDebug(IOnlineDebuggingSchemeView debuggingSchemeView, CancellationToken token)
		{
			// The device handlers live only while attaching; each of them shows a message and
			// leaves debug mode.
			var eventRegistrations = new[]
			{
				RegisterHandler<ProgramWasDisabledEvent>(OnProgramIsDisabled),
				RegisterHandler<DeviceNotAnsweredEvent>(OnDeviceNotAnswered),
				RegisterHandler<DeviceWasRestartedEvent>(OnDeviceWasRestarted),
				RegisterHandler<DeviceDataNotReadyEvent>(OnDeviceDataNotReady),
			};

			try
			{
				await debuggingSchemeView.AttachToDebugProgram(token).WithAggregatedExceptions();
			}
			catch (AggregateException e)
			{
				// Cancellation ends the attach silently. Other errors are rethrown, so the caller
				// leaves debug mode and shows them.
				if (!(e.Flatten().GetBaseException() is OperationCanceledException))
				{
					throw;
				}
			}
			finally
			{
				// The handlers are removed whether the attach finished, was cancelled or failed.
				foreach (var eventRegistration in eventRegistrations)
				{
					eventRegistration.Dispose();
				}
			}
		}

		private void OnDeviceDataNotReady(DeviceDataNotReadyEvent ev)
		{
			MessageBox.Show(Properties.Resources.OnlineDebug_SomethingWentWrong, Brand.Current.AppTitle,
				MessageBoxButtons.OK, JalmenexSystemImages.Error, _view.Window);

			// The view to leave debug mode for comes from the event itself.
			DisableOnlineDebugMode(ev.DebuggingSchemeView);
		}

		private void OnDeviceWasRestarted(DeviceWasRestartedEvent deviceWasRestartedEvent)
		{
			MessageBox.Show(Properties.Resources.OnlineDebug_DeviceWasRestarted, Brand.Current.AppTitle,
				MessageBoxButtons.OK, JalmenexSystemImages.Error, _view.Window);
		
			DisableOnlineDebugMode(deviceWasRestartedEvent.DebuggingSchemeView);
		}

		/// <summary>
		/// Async void because it runs as an event handler. Debug mode is left first, then the
		/// dialog offers to reconnect: Yes restarts debugging with the same view and the view's
		/// current device, No shows the second-step message, Cancel does nothing.
		/// </summary>
		private async void OnDeviceNotAnswered(DeviceNotAnsweredEvent deviceNotAnsweredEvent)
		{
			var debuggingSchemeView = deviceNotAnsweredEvent.DebuggingSchemeView;

			_view.ResetConnectedDescription();
			DisableOnlineDebugMode(debuggingSchemeView);

			using var cancellation = new CancellationTokenSource();
			using var dlg = new DeviceNotAnsweredView(new DeviceNotAnsweredPresenter(DiscoveryDevice, cancellation));

			switch (dlg.ShowDialog(_view.Window))
			{
				case DialogResult.Yes:
					try
					{
						await EnableOnlineDebugMode(debuggingSchemeView, _view.Device).WithAggregatedExceptions();
						return;
					}
					catch (AggregateException e)
					{
						// Handle swallows cancellation; any other inner exception is thrown again
						// as a new AggregateException.
						e.Flatten().Handle(item => item is OperationCanceledException);
						return;
					}

				case DialogResult.Cancel:
					break;

				case DialogResult.No:
					MessageBox.Show(Properties.Resources.OnlineDebug_DeviceNotAnsweredStepTwo, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, _view.Window);
					break;
			}
		}

		/// <summary>
		/// Completes at once with true when the view has a connected device description; the token
		/// is not used.
		/// </summary>
		private Task<bool> DiscoveryDevice(CancellationToken token)
		{
			return Task.FromResult(_view.ConnectedDescription != null);
		}

		private void OnProgramIsDisabled(ProgramWasDisabledEvent e)
		{
			MessageBox.Show(Properties.Resources.OnlineDebug_ProgramIsDisabled, Brand.Current.AppTitle,
				MessageBoxButtons.OK, JalmenexSystemImages.Error, _view.Window);
			DisableOnlineDebugMode(e.DebuggingSchemeView);
		}

		private void OnWatchPanelCommandClick(object sender, CommandEventArgs commandEventArgs)
		{
			// Toggling is allowed only for a drawing view whose simulation service exists and is
			// enabled; otherwise InvalidOperationException.
			if (!(_view.GetActiveView() is DrawingView))
			{
				throw new InvalidOperationException();
			}

			var simulationService = (_view.GetActiveView() as INServiceProvider)?.
			  GetServiceOfType(typeof(DrawingSimulationService)) as DrawingSimulationService;

			if (simulationService == null || !simulationService.Enabled)
			{
				throw new InvalidOperationException();
			}

			// The flag flips and the change is raised so the watch panel follows it.
			_watchPanelVisible = !_watchPanelVisible;
			FireWatchPanelVisibleChanged();
		}

		private async Task StartSchemeToOnlineDebug(IOnlineDebuggingSchemeView schemeView, CancellationToken token)
		{
			try
			{
				// An already cancelled token ends here silently, before attaching.
				token.ThrowIfCancellationRequested();
				await StartOnlineDebug(schemeView, token).WithAggregatedExceptions();
			}
			catch (OperationCanceledException)
			{
			}
			catch (AggregateException e)
			{
				// Errors that arrive after cancellation was requested are not shown.
				if (token.IsCancellationRequested)
				{
					return;
				}

				MessageBox.Show(e.Flatten().GetBaseException().ToString(), Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, _view.Window);
			}
		}

		/// <summary>
		/// A null document or a document without a history service is reported through the error
		/// message rather than thrown to the caller.
		/// </summary>
		public void DoUndo(IDocument document)
		{
			try
			{
				if (document == null)
				{
					throw new ArgumentNullException(nameof(document));
				}

				IHistoryService historyService = document.GetHistoryService() ?? throw new InvalidOperationException();

				// While undoing, a removed command reference is handled by the remote variable
				// repository and a removed visualization reference is published to the aggregator;
				// these handlers exist only for undo, not redo.
				using (RegisterHandler<VariableAsCommandReferenceFromVariableRemovedEvent>(ev =>
				{
					new VariableReferenceEventHandler(new RemoteVariableModelRepository(_projectSettingsModelRepo)).Handle(ev);
				}))
				{
					using (RegisterHandler<VariableReferenceFromVisualizationRemovedEvent>(ev =>
					{
						_eventAggregator.Publish(new ProgramRelayFbd.Messages.Events.VariableReferenceRemoved(ev.TargetUniqueId, ev.VariableUniqueId));
					}))
					{
						historyService.Undo();
					}
				}

				if (document is NDocument nDocument)
				{
					// Views and the properties panel are refreshed so they show the restored
					// state.
					nDocument.SmartRefreshAllViews();
				}
				_view.RefreshPropertiesPanel();
			}
			catch (Exception ex)
			{
				this.ShowErrorMessageWithDetails(ex);
			}
		}

		public void DoRedo(IDocument document)
		{
			try
			{
				if (document == null)
				{
					throw new ArgumentNullException(nameof(document));
				}

				// Like undo, a missing history service and any other error end in the error
				// message.
				IHistoryService historyService = document.GetHistoryService() ?? throw new InvalidOperationException();

				historyService.Redo();

				if (document is NDocument nDocument)
				{
					nDocument.SmartRefreshAllViews();
				}
				_view.RefreshPropertiesPanel();
			}
			catch (Exception ex)
			{
				this.ShowErrorMessageWithDetails(ex);
			}
		}

		public OpenedOrCreatedProject CreateNewProject(DeviceDescription deviceDescription)
		{
			// The deployed-target handler exists only for this deployment.
			using (RegisterHandler<DeviceTargetWasDeployedEvent>(Handle))
			{
				_deployMainDeviceTarget.DeployByDevValue(deviceDescription.Dev);
			}

			// Macro templates from a previous project are removed before the new project is built.
			RemoveAllMacroTemplates();

			var projectVariables = _createNewProjectService.CreateByDeviceDescription(deviceDescription, this, this, _stContextProcessor, new ProgramRelayFBD.DomainLayer.Services.DefaultUpdateProgramService(_view), this, _importComponentToProjectService);
			// The registration is kept on the returned project, and every project modification
			// marks the project as modified.
			projectVariables.ProjectModifiedEventRegistered = RegisterHandler<Jalmenex.ExternalInterfaces.DomainEvents.ProjectModifiedEvent>(_ => SetModifiedProject());

			try
			{
				// The screens manager opens on the first screen only when the description's home
				// page is FirstScreen.
				VisualizationModule?.InitializeScreensManager(GetHomePage(deviceDescription) == HomePage.FirstScreen);
			}
			catch (InvalidOperationException exception)
			{
				// A failure to start screens is reported as a missing visualization library,
				// keeping its message.
				throw new ApplicationLayer.ContainersVer2.VisualizationLibNotFoundException(exception.Message);
			}

			// Device options are created last, after targets and screens exist.
			DeviceOptionsCreateCommand.Execute();

			return projectVariables;
		}

		public IDeviceTarget GetDeviceTarget(string devParameterValue)
		{
			return _deviceTargetRepo.GetByDevValue(devParameterValue);
		}

		public IDeviceTarget GetMacroTarget()
		{
			return _deviceTargetRepo.GetMacroTarget();
		}

		public bool DeviceWithSlotDisplayType(DeviceDescription deviceDescription)
		{
			// True only for a graphics display of the Slot type; any other display gives false.
			return deviceDescription.DeviceFamily.Display is GraphicsDisplay graphicsDisplay &&
				graphicsDisplay.GraphicsDisplayType == GraphicsDisplay.GraphicsType.Slot;
		}

		public void OnDocumentClosed(IDocument document)
		{
			// An ST document reports its code element; a project drawing document removes its
			// event registrations and is disposed. Other documents only clear the current view.
			switch (document)
			{
				case ST.Document stDocument:
					_documentClosedHandler.HandleCalledProgramElementClosed(stDocument.CodeElementId);
					break;
				case DrawingDocument drawingDocument when (ProjectDocumentTypeSpecification.Instance.IsSatisfied(drawingDocument.GetType())):
					_documentClosedHandler.HandleProjectClosedEvent(_view.LibraryPresenter);
					_domainEventRegistrations[drawingDocument].ForEach(item => item.Dispose());
					_domainEventRegistrations.Remove(drawingDocument);
					drawingDocument.Dispose();
					break;
			}

			// The current view is cleared for every closed document.
			CurrentDocumentView = null;
		}

		private static HomePage GetHomePage(DeviceDescription deviceDescription)
		{
			// The home page is parsed by enum name, for example "FirstScreen"; TryParse also
			// accepts a numeric string. Anything unparsable, null included, falls back to
			// ProjectScheme.
			if (Enum.TryParse<HomePage>(deviceDescription.HomePage, out var homePage))
			{
				return homePage;
			}

			return HomePage.ProjectScheme;
		}

		public ProgramRelayFBD.DomainLayer.ContainersVer2.IDeviceExtensionEventsHandler GetDeviceExtensionEventsHandler()
		{
			// A new handler is built on every call.
			return new ContainersVer2.DeviceExtensionEventsHandler(_deviceModuleTargetRepository, _eventAggregator, new RemoveDeviceExtensionService(), _view, _projectSettingsModelRepo);
		}

		public void AddDeviceModuleElements(Jalmenex.ExternalInterfaces.Interfaces.IDeviceModuleModelInfo moduleInfo, DeviceDescription moduleDescription)
		{
			// The message names the module's hardware dev value.
			if (moduleDescription == null)
			{
				throw new InvalidOperationException(string.Format(Jalmenex.ExternalInterfaces.Properties.Resources.ModuleDescriptionNotFound, moduleInfo.HardwareDev));
			}

			DrawingDocument drawingDocument = _view.GetProjectDocument();

			DeviceModulesInOutFactory deviceModuleFactory =
				new DeviceModulesInOutFactory(moduleDescription, moduleInfo, _containerTemplateRepository,
					_descriptionItemRepository, _currentDeviceDescription, _projectSettingsModelRepo);

			Nevron.Dom.INService service = drawingDocument.GetServiceOfType(typeof(HistoryManager));

			// History is paused so the created inputs and outputs are not recorded as undoable
			// steps.
			service.Pause();
			deviceModuleFactory.CreateInputsOutputs(drawingDocument);
			service.Resume();
		}

		/// <summary>
		/// This is an iterator, so the handler is registered only when the caller enumerates the
		/// result. Only version 2 containers keep network variables whose paths follow the catalog.
		/// </summary>
		private IEnumerable<IDisposable> RegisterChangeCatalogHandlers(DrawingDocument drawingDocument)
		{
			// Other container versions yield nothing, so the caller registers only its variable
			// change handlers.
			if (_currentDeviceDescription.DeviceFamily.VersionContainers != 2)
			{
				yield break;
			}

			var networkVariableEventsHandler = new NetworkVariableEventsHandler(_mappingParameterRepository,
				new ProgramRelayFBD.ApplicationLayer.Services.ValidateTextByCodePageService(_currentDeviceDescription.CodePage),
				new ProgramRelayFBD.DomainLayer.Helper.VariableParameterPathProvider(drawingDocument.ManagerInfoVariables.Catalog),
				_truncateNameToMaxLengthService);
			yield return RegisterHandler<NetworkVariableChangedCatalogEvent>(networkVariableEventsHandler.Handle);
		}

		/// <summary>
		/// The warnings that the elements left while the program was built for debugging are shown
		/// together once the debugging runs, and then forgotten.
		/// </summary>
		private void ShowDiagnosticFormWithLog()
		{
			// Warnings are joined with <br/>, as the other messages here, and the collector is
			// cleared before showing, so each start shows only its own warnings.
			var warnings = ProgramRelayFBD.DomainLayer.Helper.WarningCollector.Get("<br/>");
			ProgramRelayFBD.DomainLayer.Helper.WarningCollector.Clear();
			if (!string.IsNullOrEmpty(warnings))
			{
				ShowMessage(warnings, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
			}
		}

		/// <summary>
		/// Moves the open project to the device that the user picks for its family: the rules of the
		/// transition change the project, then the targets, the visualization and the library are
		/// rebuilt for the new device. The history of the project is paused for the whole change,
		/// and a change that a rule aborts leaves the project as it was.
		/// </summary>
		internal async Task ChangeTargetPlatformByRules(IChangeTargetPlatformService changeProjectPlatformService)
		{
			var fromDeviceDescription = GetDeviceDescription();
			// A null device means the user picked none, and the project stays as it was.
			var toDeviceDescription = _selectDeviceService.ByDeviceFamily(fromDeviceDescription, _view.ConnectedDescription);
			if (toDeviceDescription == null)
			{
				return;
			}

			// The executor is built from the current and chosen descriptions before the project is
			// touched.
			var rulesExecutor = await _targetPlatformRulesFactory.CreateRulesExecutorByPlatformTransition(fromDeviceDescription, toDeviceDescription,
				_view, _moduleVisualization, this, this);
			var project = _view.GetProjectDocument() ?? throw new InvalidOperationException();
			// The project document is excluded; it is passed to the service separately.
			var allDrawingDocuments = GetNDrawingDocumentsExceptProject().OfType<DrawingDocument>().ToList();

			var variableReferencesToRemove = new List<BaseReferenceToVariableDescriptor>();
			var componentsToRemove = new List<string>();
			var deviceModulesToDeploy = new List<IDeviceModuleModelInfo>();
			var wasVisualizationModuleReleased = false;
			// History stays paused until the finally block, whether the change completed or was
			// aborted.
			var historyManager = (HistoryManager)project.GetServiceOfType(typeof(HistoryManager));
			historyManager?.Pause();
			try
			{
				// The commits of the rules run as soon as the rules raise them; the other handlers
				// collect what the steps after the rules need.
				using var registrations = RegisterHandler<ProgramRelayFBD.DomainLayer.Events.VariableReferencesToRemoveFoundEvent>(ev => variableReferencesToRemove.AddRange(ev.VariableReferencesToRemove))
					.Union(RegisterHandler<ComponentToRemoveOnTargetPlatformChangingEvent>(ev => componentsToRemove.Add(ev.ComponentDescription)))
					.Union(RegisterHandler<ModelTypeToRemoveFromProjectSettingsDiscoveredEvent>(ev => _projectSettingsModelRepo.RemoveAllByType(ev.ModelType)))
					.Union(RegisterHandler<ModelsToRemoveFromProjectSettingsDiscoveredEvent>(ev => ev.Models.ForEach(_projectSettingsModelRepo.Remove)))
					.Union(RegisterHandler<ModelForAddToProjectSettingsDiscoveredEvent>(ev => _projectSettingsModelRepo.Add(ev.Model)))
					.Union(RegisterHandler<DeviceExtensionModelsAddedToProjectEvent>(ev => deviceModulesToDeploy.AddRange(ev.DeviceExtensionModels)))
					.Union(RegisterHandler<VisualizationModuleReleasedEvent>(_ => wasVisualizationModuleReleased = true))
					.Union(RegisterHandler<InterfaceSlotNumberChangedEvent>(new ApplicationLayer.TargetPlatformTransition.InterfaceSlotNumberChangedEventHandler(_projectSettingsModelRepo, _variablesPanelPresenter).Handle))
					.Union(RegisterHandler<TargetPlatformChangeCommitCreatedEvent>(ev => ev.Commit()))
					.Union(RegisterAsyncHandler<TargetPlatformChangeCommitCreatedAsyncEvent>(ev => ev.Commit()))
					.Union(RegisterHandler<DeviceTargetWasDeployedEvent>(Handle));

				// The changes of the rules wait in this dispatcher until the removals are shown.
				var changeTargetPlatformEvents = CreateEventDispatcher();
				await changeProjectPlatformService.ChangeByRulesExecutor(rulesExecutor, toDeviceDescription, project, allDrawingDocuments, changeTargetPlatformEvents);

				// The found references are listed one path per line.
				if (variableReferencesToRemove.Any())
				{
					ShowMessage(Properties.Resources.RemoveVariablesReferencesText + "<br/>" + string.Join("<br/>", variableReferencesToRemove.Select(item => item.GetPath())),
						MessageBoxButtons.OK, JalmenexSystemImages.Information);
				}
				if (componentsToRemove.Any())
				{
					ShowMessage(Properties.Resources.ComponentRemoved + "<br/>" + string.Join("<br/>", componentsToRemove), MessageBoxButtons.OK, JalmenexSystemImages.Information);
				}

				// The held changes are applied only after the user has seen both removal lists.
				await changeTargetPlatformEvents.Dispatch();

				// Templates of the old device are cleared before the new targets are deployed.
				_containerTemplateRepository.Clear();
				if (toDeviceDescription.DeviceFamily.HasVisualizationModule())
				{
					LoadVisualizationModule("Jalmenex.Visualization.dll", "Jalmenex.Visualization.VisualizationAdapter");
				}
				// The main target is deployed first, then each module that the rules added,
				// skipping modules without a target.
				_deployMainDeviceTarget.DeployByDevValue(toDeviceDescription.Dev);
				foreach (var deviceModule in deviceModulesToDeploy)
				{
					_deviceModuleTargetRepository.GetByDev(deviceModule.HardwareDev)?.Deploy();
				}

				// A family that had no screens starts the screens manager of its new module.
				if (!fromDeviceDescription.DeviceFamily.HasVisualizationModule() && toDeviceDescription.DeviceFamily.HasVisualizationModule())
				{
					VisualizationModule?.InitializeScreensManager(GetHomePage(toDeviceDescription) == HomePage.FirstScreen);
				}

				// The library is rebuilt for the active document, if any, and the current view is
				// activated again.
				var activeDocument = _view.DockManager?.DocumentManager.ActiveDocument;
				if (activeDocument != null)
				{
					_view.LibraryPresenter.ReinitializeLibrary(activeDocument.Client as IViewPanel);
				}
				(CurrentDocumentView as IActivatedView)?.OnActivatedView();
			}
			catch (Exception ex) when (ex is OperationAbortedException || ex.InnerException is OperationAbortedException)
			{
				// A visualization module that a rule released gets its resources back.
				if (wasVisualizationModuleReleased)
				{
					_moduleVisualization?.ReloadVisualizationResources();
				}
			}
			finally
			{
				// The program is marked for update whether the change completed or was aborted.
				_view.SetNeedUpdateProgram();
				historyManager?.Resume();
			}
		}
	}
}

/*
 * Runs the online-debug, project and device-module work of the main form's presenter. A debug
 * session starts from the start command and passes through StartOnlineDebug and
 * EnableOnlineDebugMode to StartSchemeToOnlineDebug. That method stops the device program,
 * rediscovers the device, builds a commands sender over a serial transport and hands it to the
 * online-debugging service. Restart, disabled-program and unanswered-device events end the session
 * again. A new project is built from a device description with macro templates cleared and undo
 * history reset, device targets are deployed when the project's device is set, and module elements
 * are added or removed with history recording paused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.Interfaces;
using Jalmenex.OnlineDebugOpenHost;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.BindingLogic;
using ProgramRelayFBD.ApplicationLayer.ComponentsLibrary;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.DeviceSelection;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Containers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Exceptions;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.NonSchemeVariable;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging.Events;
using ProgramRelayFBD.DomainLayer.OnlineDebugging.Interfaces;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer.Services.PasteToDiagram;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.AntiCorruptlyLayer.Models;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.OnlineDebugging;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Messages;
using ProgramRelayFBD.Services;
using ProgramRelayFBD.VisualizationContext;
using SysThreadingTask = System.Threading.Tasks.Task;
using MVP;

namespace ProgramRelayFBD
{
	public sealed partial class FormPresenter : BasePresenter<IFormView>, IConfigurationParameters, IPipeCommands,
		System.ComponentModel.INotifyPropertyChanged,
		ApplicationLayer.ISelectVariableService, IProjectSettingsFacade, Jalmenex.ExternalInterfaces.IDeviceDescriptor, 
		INetworkDevicesInfo, IProjectModifier, IProjectModuleModelsContainer, IShowingMessage, IMacroesLoader
	{
		public async Task EnableOnlineDebugMode(IOnlineDebuggingSchemeView debuggingSchemeView)
		{
			try
			{
				// The token cancels itself after 10000 ms, so the PLC stop request and the
				// commands sender built in StartSchemeToOnlineDebug share a ten-second limit.
				await StartSchemeToOnlineDebug(debuggingSchemeView, new CancellationTokenSource(10000).Token);
			}
			catch (Exception)
			{
				// A partly entered debug mode is rolled back before the exception is rethrown. The
				// bare throw keeps the original stack for the caller, StartOnlineDebug, which
				// shows the message.
				DisableOnlineDebugMode(debuggingSchemeView);
				throw;
			}
		}

		public void DisableOnlineDebugMode(IOnlineDebuggingSchemeView debuggingSchemeView)
		{
			// Checked before any state is touched, so a null view leaves both the debugging
			// service and the form state unchanged.
			if (debuggingSchemeView == null)
			{
				throw new ArgumentNullException("debuggingSchemeView");
			}
			_onlineDebuggingService.DisableOnlineDebugMode(debuggingSchemeView);
			_mainFormState.HandleDisableOnlineDebugMode(_view);
			// Device discovery restarts after leaving debug mode. The continuation runs only when
			// the discovery task faults, and it puts the exception text into the view's error
			// message.
			_view.BeginDiscoveringDevices(null).ContinueWith(delegate(Task t)
			{
				_view.SetErrorMessage(t.Exception.ToString());
			}, TaskContinuationOptions.OnlyOnFaulted);
		}

		public NDockingToolbar CreateOnlineDebugToolbar()
		{
			NDockingToolbar nDockingToolbar = new NDockingToolbar();
			nDockingToolbar.Name = "OnlineDebugToolbar";
			nDockingToolbar.Text = Properties.Resources.OnlineDebugPanelName;
			// The toolbar is placed in row 5, starts hidden and cannot be hidden by the user. It
			// holds the start and stop commands, whose enabled state is switched by the handlers
			// below.
			nDockingToolbar.PrefferedRowIndex = 5;
			nDockingToolbar.RowIndex = 5;
			nDockingToolbar.Visible = false;
			nDockingToolbar.HasPendantCommand = false;
			nDockingToolbar.AllowHide = false;
			nDockingToolbar.ImageSize = new Size(24, 24);
			nDockingToolbar.Commands.Add(_startOnlineDebuggingContext.CreateCommand());
			nDockingToolbar.Commands.Add(_stopOnlineDebuggingContext.CreateCommand());
			return nDockingToolbar;
		}

		public void HideDocumentTab(NUIDocument tab)
		{
			NDocumentManager documentManager = _view.DockManager.DocumentManager;
			// The removal runs between SuspendEvents and ResumeEvents on the document manager.
			documentManager.SuspendEvents();
			documentManager.RemoveDocument(tab);
			documentManager.ResumeEvents();
		}

		public void ShowDocumentTab(NUIDocument tab)
		{
			NDocumentManager documentManager = _view.DockManager.DocumentManager;
			// A tab that is already among the manager's documents is skipped, so showing it twice
			// never adds a duplicate.
			if (Array.IndexOf(documentManager.Documents, tab) < 0)
			{
				documentManager.SuspendEvents();
				// The active document is saved and restored around AddDocument, so bringing a tab
				// back does not change which tab the user is working in.
				NUIDocument activeDocument = documentManager.ActiveDocument;
				documentManager.AddDocument(tab);
				documentManager.ActiveDocument = activeDocument;
				documentManager.ResumeEvents();
			}
		}

		internal IDomainEventHandler<VariableTypeChangedEvent>
			CreateVariableTypeChangedHandler(DrawingDocument drawingDocument)
		{
			// Each call returns a new handler bound to this document and the variables panel
			// presenter.
			return new VariableTypeChangedHandler(drawingDocument, _variablesPanelPresenter);
		}

        private void OnStartOnlineDebugExecuted(object sender, CommandContextEventArgs e)
        {
            var projectView = _view.GetProjectDocument()?.GetMainView() as IOnlineDebuggingSchemeView;
            if (projectView == null)
            {
                throw new InvalidOperationException();
            }
            // The start command stays disabled until StartOnlineDebug finishes. StartOnlineDebug
            // re-enables it on success and after either kind of error, because its two catch
            // blocks take every exception.
            _startOnlineDebuggingContext.SetEnabled(false);

            var syncContext = SynchronizationContext.Current;

            // The work is queued to the thread pool, which posts StartOnlineDebug back to the
            // captured context, so this handler returns before debugging starts and the async
            // method then runs on the UI context. The task returned by StartOnlineDebug is not
            // awaited here; its own catch blocks report failures.
            TaskEx.Run(() => syncContext.Post(state => StartOnlineDebug(projectView), null));
        }

        private async Task StartOnlineDebug(IOnlineDebuggingSchemeView debuggingSchemeView)
        {
            try
            {
                await EnableOnlineDebugMode(debuggingSchemeView);
                _mainFormState.HandleEnableOnlineDebugMode(_view);
            }
            catch (UnauthorizedAccessException unexception)
            {
                // Access errors show only their own message. Every other exception gets the
                // start-error prefix and a readable message built by ExceptionHelpers.
                MessageBoxEx.Show(_view.Window, unexception.Message, Brand.Current.AppTitle, MessageBoxButtons.OK,
                    JalmenexSystemImages.Error);
            }
            catch (Exception exception)
            {
                var builder = new StringBuilder();
                builder.Append(Properties.Resources.StartOnlineDebugErrores);
                builder.Append(" ");
                builder.Append(ExceptionHelpers.GetHumanMessage(exception));
                MessageBoxEx.Show(_view.Window, builder.ToString(), Brand.Current.AppTitle, MessageBoxButtons.OK,
                    JalmenexSystemImages.Error);
            }
            _startOnlineDebuggingContext.SetEnabled(true);
        }

		private void OnDeviceWasRestarted(DeviceWasRestartedEvent deviceWasRestartedEvent)
		{
			// The message box is modal, so debug mode is left only after the user closes it.
			MessageBoxEx.Show(_view.Window, Properties.Resources.OnlineDebug_DeviceWasRestarted, Brand.Current.AppTitle,
				MessageBoxButtons.OK, JalmenexSystemImages.Error);
			DisableOnlineDebugMode(deviceWasRestartedEvent.DebuggingSchemeView);
		}

		private async void OnDeviceNotAnswered(DeviceNotAnsweredEvent deviceNotAnsweredEvent)
		{
			// DiscoveryDevice completes at once with whether the view has a connected description.
			var deviceDiscovered = await DiscoveryDevice(new CancellationTokenSource(TimeSpan.FromSeconds(5)).Token);
			if (deviceDiscovered)
			{
				// When the device is still there, the project's device description is refreshed
				// from its Dev value before the session is torn down. That teardown also restarts
				// discovery with fault reporting.
				SetProjectDeviceDescriptionByDev(_view.Device.Dev);
				DisableOnlineDebugMode(deviceNotAnsweredEvent.DebuggingSchemeView);
			}
			else
			{
				// No device was found, so the debugging service and the form state leave debug
				// mode, and discovery restarts after the message is closed.
				_onlineDebuggingService.DisableOnlineDebugMode(deviceNotAnsweredEvent.DebuggingSchemeView);
				_mainFormState.HandleDisableOnlineDebugMode(_view);
				MessageBoxEx.Show(_view.Window, Properties.Resources.OnlineDebug_DeviceNotAnswered, Brand.Current.AppTitle,
					MessageBoxButtons.OK, JalmenexSystemImages.Error);
				_view.BeginDiscoveringDevices(null);
			}
		}

		private Task<bool> DiscoveryDevice(CancellationToken token)
		{
			// The result comes only from the view's current ConnectedDescription. A null
			// description gives false and sends OnDeviceNotAnswered into its no-device branch.
			return TaskEx.FromResult(_view.ConnectedDescription != null);
		}

		private void OnProgramIsDisabled(ProgramWasDisabledEvent e)
		{
			MessageBoxEx.Show(_view.Window, Properties.Resources.OnlineDebug_ProgramIsDisabled, Brand.Current.AppTitle,
				MessageBoxButtons.OK, JalmenexSystemImages.Error);
			DisableOnlineDebugMode(e.DebuggingSchemeView);
		}

		private void OnStopOnlineDebuggingContextExecuted(object sender1, CommandContextEventArgs commandContextEventArgs)
		{
			var projectView = _view.GetProjectDocument()?.GetMainView() as IOnlineDebuggingSchemeView;
			if (projectView == null)
			{
				throw new InvalidOperationException();
			}
			// Only the start command is re-enabled here. The view is detached from the debug
			// program and the service state is not changed directly.
			projectView.DetachFromDebugProgram();
			_startOnlineDebuggingContext.SetEnabled(true);
		}

		private void OnWatchPanelCommandClick(object sender, CommandEventArgs commandEventArgs)
		{
			NDrawingView activeView = _view.GetActiveView();
			// The toggle needs a DrawingView whose DrawingSimulationService exists and is enabled.
			// Otherwise it throws instead of changing the flag.
			if (!(activeView is DrawingView))
			{
				throw new InvalidOperationException();
			}
			DrawingSimulationService drawingSimulationService =
				(DrawingSimulationService) ((activeView as INServiceProvider)?.GetServiceOfType(typeof(DrawingSimulationService)));
			if (drawingSimulationService == null || !drawingSimulationService.Enabled)
			{
				throw new InvalidOperationException();
			}
			// The flag is flipped before listeners are notified, so they read the new visibility.
			_watchPanelVisible = !_watchPanelVisible;
			FireWatchPanelVisibleChanged();
		}

		private IDebuggingTransport CreateDebuggingTransport()
		{
			// The transport uses the serial port and Modbus address of the device currently held
			// by the view.
			return new ModbusSerialPort(_view.Device.SerialPort, _view.Device.AddressDevice);
		}

		private async Task StartSchemeToOnlineDebug(IOnlineDebuggingSchemeView schemeView, CancellationToken token)
		{
			DrawingDocument drawingDocument = (DrawingDocument) schemeView.Document;
			IPlcStopStateService plcStopStateService = CreatePlcStopStateService(drawingDocument);
			// The device is put into PLC stop state first. Trace information, when the device
			// returns any, is used to synchronize the scheme view before anything else runs.
			TraceInformation traceInformation =
				await plcStopStateService.GotoPlcStopStateAndReturnTraceInformation(token);
			if (traceInformation != null)
			{
				schemeView.Synchronize(traceInformation);
			}
			await plcStopStateService.UpdateMainScreenActiveness();
			// Discovery is awaited before _view.Device.Dev is read, so the target lookup below
			// uses the device found by this discovery.
			await ((IScanDevice) _view).BeginDiscoveringDevices(null);
			IMemoryRegionsContainer memoryRegionsContainer = GetDeviceTarget(_view.Device.Dev);
			// There is no target for the device's Dev value, so no memory regions are available to
			// debug against.
			if (memoryRegionsContainer == null)
			{
				throw new InvalidOperationException();
			}
			INetworkRuntimeConfiguration[] networkRuntimeConfigurations = null;
			IDriversProvider driversProvider = new DriverProviderModel();
			ISolversProvider solversProvider = new SolversProviderModel(networkRuntimeConfigurations);
			ITimeExecutionProcess timeExecutionProcess =
				plcStopStateService.CreateSuspendTimeExecutionProcess(memoryRegionsContainer, driversProvider, solversProvider);
			ProgramRunningErrorReceiver errorReceiver =
				drawingDocument.CreateProgramRunningErrorReceiver(_view.Device, _view.CurrentArguments);
			TimeSpan suspendTime = schemeView.ProcessSuspendTime;
			Func<IEnumerable<VariableInfo>> getExternalVariablesInfo = () => _view.GetExternalVariablesInfo();
			// The same 125-byte array is passed to both RepliesContainer and PacketsContainer, so
			// both work on one shared reply buffer.
			byte[] repliesShared = new byte[125];
			IDebuggingCommandsSender debuggingCommandsSender = new DebuggingCommandsSender(
				CreateDebuggingTransport(),
				timeExecutionProcess,
				memoryRegionsContainer,
				solversProvider,
				errorReceiver,
				new RepliesContainer(repliesShared),
				new PacketsContainer(drawingDocument.NetworkPackets, repliesShared),
				suspendTime,
				token,
				_view.CurrentArguments,
				_view.Device.TypeDevice,
				getExternalVariablesInfo);
			// The service receives the fully built sender only after every step above has
			// succeeded. An exception before this point leaves the service untouched, apart from
			// the rollback in EnableOnlineDebugMode.
			_onlineDebuggingService.EnterOnlineDebugMode(schemeView, debuggingCommandsSender);
			_mainFormState.HandleEnableOnlineDebugMode(_view);
		}

		public void DoUndo(NDrawingDocument document)
		{
			// Throws when the document has no history service. After a successful undo all views
			// are refreshed so the diagram shows the restored state.
			var historyManager = document.GetServiceOfType(typeof(IHistoryService)) as IHistoryService;
			if (historyManager == null)
			{
				throw new InvalidOperationException();
			}
			historyManager.Undo();
			document.SmartRefreshAllViews();
		}

		public void DoRedo(NDrawingDocument document)
		{
			var historyManager = document.GetServiceOfType(typeof(IHistoryService)) as IHistoryService;
			if (historyManager == null)
			{
				throw new InvalidOperationException();
			}
			// Mirrors DoUndo: a missing history service throws, and all views are refreshed after
			// a redo.
			historyManager.Redo();
			document.SmartRefreshAllViews();
		}

		public IEnumerable<Guid> GetMacroTemplateIdsExcept(Guid excludedMacroId)
		{
			// The query is lazy and runs each time it is enumerated. For example, ids {A, B} with
			// A excluded yields {B}; an excluded id that is not present leaves all ids.
			return from item in _macroTemplateRepository.GetAllTemplatesIds()
				where !object.Equals(item, excludedMacroId)
				select item;
		}

		public void RemoveMacroTemplateIfLastUpdatingIdEquals(ElementMacro removingElementMacro)
		{
			Guid uniqueIdMacro = removingElementMacro.UniqueIdMacro;
			TemplateStream template = _macroTemplateRepository.GetTemplate(uniqueIdMacro);
			if (template == null)
			{
				return;
			}
			// The template is removed only when its last-updating id matches the one stored on the
			// element being removed. A missing template is a no-op.
			if (object.Equals(template.IdLastUpdating, removingElementMacro.MacroLastUpdatingId))
			{
				_macroTemplateRepository.RemoveTemplate(uniqueIdMacro);
			}
		}

		public OpenedOrCreatedProject CreateNewProject(Jalmenex.ProgrammableRelay.DeviceDescription deviceDescription)
		{
			// Templates left from a previous project are dropped before the new project is built.
			RemoveAllMacroTemplates();
			// An empty or null factory name selects the default I/O factory. Otherwise the named
			// type is loaded with throwOnError set, so an unknown name throws, and it is built
			// with the description as its only constructor argument.
			InputOutputBaseDeviceFactory inputOutputBaseDeviceFactory = string.IsNullOrEmpty(deviceDescription.DeviceInputOutputFactory)
				? new InputOutputDefaultFactory(deviceDescription)
				: (InputOutputBaseDeviceFactory) Activator.CreateInstance(Type.GetType(deviceDescription.DeviceInputOutputFactory, true), deviceDescription);
			DrawingDocument drawingDocument = new DrawingDocument.Builder<DrawingDocument>(deviceDescription)
				.SetInputsOutputsFactory(inputOutputBaseDeviceFactory)
				.AddServiceVariableDescriptors().GetResult();
			drawingDocument.SetUpdateProgramService(new DefaultUpdateProgramService(_view));
			drawingDocument.ServiceManager.AddService(new DocumentPasteService(DomainLayer.Services.PasteToDiagram.CanSupportVariableValidator.GetVariableValidatorsForDocument(drawingDocument.DeviceDescription, this), VariableToProjectAdapter.GetVariableAdaptersForDocument(this), _importComponentToProjectService));
			// The scheme collection is cleared before the new document is added, so it holds only
			// this project.
			ClearSchemeDocumentCollection();
			AddDocumentToSchemeCollection(drawingDocument);
			AddTabDocument(drawingDocument, Properties.Resources.TitleProject, true);
			// Screens start on the first screen only when the description's home page parses to
			// FirstScreen.
			VisualizationModule?.InitializeScreensManager(GetHomePage(deviceDescription) == HomePage.FirstScreen);
			DeviceOptionsCreateCommand.Execute();
			// Setup above is done, so the project is marked unmodified and its history is reset.
			// The setup steps therefore cannot be undone and do not count as user changes.
			drawingDocument.IsModified = false;
			HistoryManager historyManager = (HistoryManager)drawingDocument.GetServiceOfType(typeof(HistoryManager));
			if (historyManager == null)
			{
				throw new InvalidOperationException(string.Format(Jalmenex.ExternalInterfaces.Properties.Resources.ServiceNotFound, typeof(HistoryManager).Name));
			}
			historyManager.Reset();
			return OpenedOrCreatedProject.CreateNewProject(drawingDocument);
		}

		public IDeviceTarget GetDeviceTarget(string devParameterValue)
		{
			return _deviceTargets.GetTarget(devParameterValue);
		}

		public IDeviceTarget GetMacroTarget()
		{
			return _deviceTargets.GetMacroTarget();
		}

		public bool DeviceGroupContainsMultipleDevices(string deviceGroup)
		{
			// A group counts as multiple at two or more targets: one target gives false and two
			// give true.
			const int multipleDevice = 2;
			var targetsCount = _deviceTargets.GetTargetsByGroupName(deviceGroup).Count();
			return targetsCount >= multipleDevice;
		}

		public void SetProjectDeviceDescriptionByDev(string devParameterValue)
		{
			// Any existing deployment is cleaned up before the target is deployed again. Access,
			// missing-packet and extraction errors are wrapped in ApplicationException with the
			// same message; other exceptions propagate unwrapped.
			IDeviceTarget deviceTarget = GetDeviceTarget(devParameterValue) ?? throw new ApplicationException(Properties.Resources.DeviceTargetNotFound);
			try
			{
				deviceTarget.CleanupDeployment();
				deviceTarget.Deploy();
			}
			catch (Exception ex) when (ex is UnauthorizedAccessException || ex is UtilPacketNotFoundException || ex is UtilPacketNotExtractedException)
            {
                throw new ApplicationException(ex.Message, ex);
            }
			// Reached only after deployment succeeds, so on failure the previous description stays
			// and the change event is not raised.
			_currentDeviceDescription = deviceTarget.GetDeviceDescription();
			ProjectDeviceDescriptionChanged?.Invoke(this, EventArgs.Empty);
		}

		public void FinishWorkOnProject()
		{
			RemoveAllMacroTemplates();
			// The current description must be set, because its Dev is read here. A Dev with no
			// target is skipped.
			GetDeviceTarget(_currentDeviceDescription.Dev)?.CleanupDeployment();
		}

		private static HomePage GetHomePage(Jalmenex.ProgrammableRelay.DeviceDescription deviceDescription)
		{
			// Any name of the HomePage enum, matched case-sensitively, is accepted, and numeric
			// strings parse too. A null or unrecognized value falls back to ProjectScheme.
			if (Enum.TryParse(deviceDescription.HomePage, out HomePage homePage))
			{
				return homePage;
			}
            return HomePage.ProjectScheme;
		}

		public IDeviceExtensionEventsHandler GetDeviceExtensionEventsHandler()
		{
			return new DeviceExtensionEventsHandler(this, _deviceModuleTargetRepository);
		}

		public void AddDeviceModuleElements(IDeviceModuleModelInfo moduleInfo, Jalmenex.ProgrammableRelay.DeviceDescription moduleDescription)
		{
			if (moduleDescription == null)
			{
				// The error message names the module's HardwareDev.
				throw new InvalidOperationException(string.Format(Jalmenex.ExternalInterfaces.Properties.Resources.ModuleDescriptionNotFound, moduleInfo.HardwareDev));
			}
			DrawingDocument drawingDocument = _view.GetProjectDocument();
			// The module host is given the first document view that is a window. First throws if
			// the document has none.
			var ioFactory = new DeviceModulesInOutFactory(moduleDescription, moduleInfo, new AntiCorruptionLayer.InputOutputModuleHost(moduleDescription, drawingDocument.Views.OfType<IWin32Window>().First()));
			INService historyManager = drawingDocument.GetServiceOfType(typeof(HistoryManager));
			// History recording is paused around element creation, so adding module inputs and
			// outputs is not recorded as an undoable step.
			historyManager.Pause();
			ioFactory.CreateInputsOutputs((NDrawingDocument) drawingDocument);
			historyManager.Resume();
		}

		public bool RemoveDeviceModuleElements(IDeviceModuleModelInfo moduleInfo)
		{
			List<Guid> idsDeviceModuleElements = moduleInfo.InputIdentificators.Concat(moduleInfo.OutputIdentificators).ToList();
			DrawingDocument document = _view.GetProjectDocument();
			NNodeList elementsCollection = new NNodeList();
			bool canDelete = true;
			// Ids that do not resolve to an Element on the active layer are skipped by OfType.
			foreach (Element item in idsDeviceModuleElements.Select(id => document.ActiveLayer.GetChildFromUniqueId(id)).OfType<Element>())
			{
				// Every connected element is selected, and the loop does not stop at the first
				// one, so the user sees all elements that block removal. Any single connection
				// makes the method return false without deleting anything.
				if (item.IsPortConnectedAtLeastOne())
				{
					item.Select(true);
					canDelete = false;
				}
				elementsCollection.Add(item);
			}
			if (canDelete == false)
			{
				return false;
			}
			INService historyManager = document.GetServiceOfType(typeof(HistoryManager));
			historyManager.Pause();
			// Protection is cleared on all collected elements before the delete, so protected
			// module elements can still be removed.
			new NBatchAction(document, elementsCollection).ChangeProtection(new NAbilities(AbilitiesMask.None), false);
			NBatchDelete nBatchDelete = new NBatchDelete(document, new NNodeList(elementsCollection));
			bool deleted = nBatchDelete.CanDelete(false) && nBatchDelete.Delete(false).Succeeded;
			if (deleted)
			{
				// The document is resized only after a successful delete. False is returned
				// when the delete did not succeed.
				document.SizeToContent(new NSizeF(20f, 100f), new NMargins(0f));
			}
			historyManager.Resume();
			// A module with no elements left on the scheme counts as removed.
			return deleted || elementsCollection.Count == 0;
		}

		internal void OnActiveDocumentChanged(IViewPanel activedPanel, LibraryPresenter libraryPresenter)
		{
			// The previous view is deactivated before anything about the new panel is read.
			if (CurrentDocumentView is IActivatedView activatedView)
			{
				activatedView.OnDeactivatedView();
			}
			try
			{
				// A library initialization error is shown to the user but does not stop the switch
				// of the current view.
				libraryPresenter.InitializeLibrary(activedPanel.GetMainView());
			}
			catch (Exception exception)
			{
				ShowErrorMessageWithDetails(exception, null);
			}
			IDocumentContainer mainView = activedPanel.GetMainView();

			CurrentDocumentView = mainView;
			// Only a drawing document supplies its variable manager to the variables panel. Any
			// other document resets the panel.
			if (CurrentDocumentView.Document is DrawingDocument drawingDocument)
			{
				SetManagersToVariablePanel(new[] {drawingDocument.ManagerInfoVariables});
			}
			else
			{
				ResetManagersToVariablePanel();
			}
			if (mainView is IActivatedView activatedView2)
			{
				activatedView2.OnActivatedView();
			}
			// The form state is updated last, after the new view has been activated.
			MainFormState.HandleUpdateProgram(_view);
		}

        private void ShowExclamationMessage(string message) {
            // The message box is modal with a single OK button.
            DialogResult dialogResult = MessageBoxEx.Show(_view.Window, message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
        }
    }
}

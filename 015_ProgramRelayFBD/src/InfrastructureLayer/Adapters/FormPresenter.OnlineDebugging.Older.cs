/*
 * Backs the main form's variable picker, program-update scheduling, online debug mode, document
 * tabs, undo/redo, new-project creation and device module I/O. Both variable-selection entry
 * points lead into SelectVariableFromTable, which builds editing services around one drawing
 * document's variable manager and keeps event handlers registered only while the dialog is open.
 * EnableOnlineDebugMode stops device polling and runs StartSchemeToOnlineDebug and
 * StartOnlineDebug through the compilation task launcher. The device-event handlers and failed
 * attaches end in DisableOnlineDebugMode, which undoes the form-state and screen-manager changes
 * and restarts polling. _mainFormState, _watchPanelVisible and CurrentDocumentView are the shared
 * state these methods read or replace.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommandProcessor;
using CommandProcessor.Dispatch;
using CommandProcessor.Dispatch.Events;
using CommandProcessor.Invoke;
using DomainTemplates;
using MVP;
using Nevron.Diagram;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.DomainEvents;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.MessageBox;
using Jalmenex.OnlineDebugOpenHost;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.Restore;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.MacroTemplates;
using ProgramRelayFBD.DomainLayer.MacroTemplates.Events;
using ProgramRelayFBD.DomainLayer.MacroTemplates.Metadata;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging.Events;
using ProgramRelayFbd.Messages.Events;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.SchemeEditor;
using ProgramRelayFBD.InfrastructureLayer.SchemeEditor.DiagramShapes.NamedItems.Functions;
using ProgramRelayFBD.PresentationLayer;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.Templates;
using ProgramRelayFBD.InfrastructureLayer.Templates;
using Jalmenex.DeviceContainersVer2;
using ProgramRelayFBD.Factories;
using static DomainTemplates.DomainEvents;
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed partial class FormPresenter : BasePresenter<IFormView>, IConfigurationParameters, IPipeCommands,
        System.ComponentModel.INotifyPropertyChanged,
        ISelectVariableService, IProjectSettingsFacade, IDeviceDescriptor, INetworkDevicesInfo,
        IProjectModifier, IShowingMessage, IMacroesLoader,
        ApplicationLayer.SchemeEditor.IMainPresenter, ISchemeDocumentCollection, ApplicationLayer.Simulation.ISimulationController,
        ApplicationLayer.Interfaces.IElementEditorPresenter, IDomainEventHandler<DeviceTargetWasDeployedEvent>,
        ILoadVisualizationModuleService
    {
        /// <summary>
        /// Builds the network and array extension panels, plus the array range and element-type
        /// services, all on drawingDocument.ManagerInfoVariables. It then shows the selection
        /// dialog and returns the chosen variable. Both a normal return and an
        /// OperationCanceledException mark the program as needing an update. Any other exception
        /// skips that mark but still disposes the handler registrations.
        /// </summary>
        public VariableInfoBaseDecorator SelectVariableFromTable(
            IEnumerable<IVariablesTablePage> pages,
            BaseVariableInfo currentVariableInfo,
            DrawingDocument drawingDocument,
            string textNullablePage,
            IWin32Window owner)
        {
            var manager = drawingDocument.ManagerInfoVariables;
            // The network panel validates text against the code page of the current device
            // description, not the document's.
            var networkVariableExtensionPanelPresenter = new VariableTable.NetworkVariableExtensionPanelPresenter(
                new ApplicationLayer.Services.ValidateTextByCodePageService(_currentDeviceDescription.CodePage));
            var managerSectionCatalog = new ApplicationLayer.VariablesTable.UpdateCatalogSectionService(drawingDocument.ManagerInfoVariables);
            // The add-array-element service gets the catalog section service built on the same
            // variable manager, and the range-change service below gets both this service and the
            // delete service.
            var addArrayElementsService = new ApplicationLayer.VariablesTable.AddArrayElementService(drawingDocument, managerSectionCatalog);
            var deleteVariableService =
                new ApplicationLayer.VariablesTable.DeleteVariableService(
                    drawingDocument.ManagerInfoVariables);
            var changeArrayRangeService = new ApplicationLayer.VariablesTable.ChangeArrayRangeService(
                drawingDocument.ManagerInfoVariables, _variableReferenceService,
                addArrayElementsService, deleteVariableService,
                new VariablesTable.ArrayRangeParser());
            var changeArrayElementTypeService = new ApplicationLayer.VariablesTable.ChangeArrayElementTypeService(drawingDocument.ManagerInfoVariables, _variableReferenceService);

                var arrayVariableExtensionPanelPresenter =
                    new VariablesTable.ArrayVariableExtensionPanelPresenter(_currentDeviceDescription,
                        changeArrayRangeService, changeArrayElementTypeService);
            var configVariablesViewModel = _sessionConfiguration.VariablesViewConfiguration;
            // Because of the using declaration, the presenter is disposed when the method exits,
            // which happens after the finally block below has disposed the event registrations.
            using var presenter = CreateManagerVariablesPresenter(pages, currentVariableInfo, textNullablePage,
                manager,
                networkVariableExtensionPanelPresenter, arrayVariableExtensionPanelPresenter,
                configVariablesViewModel);
            // ToList enumerates the combined sequence once, so the handlers are registered here,
            // and the finally block disposes exactly these registration objects instead of
            // enumerating the sequence again.
            var eventRegistrations = manager.InitEventHandlers(networkVariableExtensionPanelPresenter, arrayVariableExtensionPanelPresenter)
                .Concat(RegisterVariableChangeHandlers(drawingDocument))
                .ToList();
            try
            {
                // The dialog call blocks until the user confirms or cancels. A cancel surfaces as
                // OperationCanceledException, which the catch below rethrows after marking the
                // program.
                var selectVariableFromTable = _showVariablesManager.SelectVariable(presenter, _variableReferenceService,
                    configVariablesViewModel, owner);
                _view.SetNeedUpdateProgram();
                return selectVariableFromTable;
            }
            catch (OperationCanceledException)
            {
                _view.SetNeedUpdateProgram();
                throw;
            }
            finally
            {
                // Runs on success, on cancel and on any other exception, so no handler outlives
                // the dialog.
                eventRegistrations.ForEach(item => item.Dispose());
            }
        }

        /// <summary>
        /// Picks the active view's document. A null active view, or a document that is not a
        /// DrawingDocument, throws InvalidOperationException. When no factory is given,
        /// DefaultTablePagesFactory builds the pages from that document.
        /// </summary>
        public VariableInfoBaseDecorator SelectVariableFromCurrentDocument(BaseVariableInfo currentVariableInfo, string textNullablePage, IWin32Window owner, ApplicationLayer.ITablePagesFactory pagesFactory = null)
        {
            if (!(_view.GetActiveView()?.Document is DrawingDocument drawingDocument))
            {
                throw new InvalidOperationException();
            }

            var tablePagesFactory = pagesFactory ?? new DefaultTablePagesFactory(this, _projectSettingsModelRepo);
            return SelectVariableFromTable(tablePagesFactory.Create(drawingDocument), currentVariableInfo, drawingDocument, textNullablePage, owner);
        }

        /// <summary>
        /// Unlike the current-document path, this one requires currentVariableInfo. It always edits
        /// the first scheme document, and First throws InvalidOperationException when there are
        /// none.
        /// </summary>
        public VariableInfoBaseDecorator SelectVariableFromProjectDocument(IEnumerable<IVariablesTablePage> pages, BaseVariableInfo currentVariableInfo, string textNullablePage, IWin32Window owner)
        {
            if (currentVariableInfo == null)
            {
                throw new ArgumentNullException(nameof(currentVariableInfo));
            }

            return SelectVariableFromTable(pages, currentVariableInfo, GetSchemeDocuments().First(), textNullablePage, owner);
        }

        /// <summary>
        /// Starts a program update through the compilation task launcher, handing it the new token
        /// source with the work. With timeout 0 the callback runs at once. Any other value, for
        /// example 500, is passed unchanged to StartTaskWithDelay, which receives the callback and
        /// the token. Errors come back aggregated through WithAggregatedExceptions.
        /// </summary>
        internal async Task UpdateProgramWithDelayAsync(Func<CancellationToken, Task> callback, int timeout)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            // The source is disposed when this method finishes, that is, after the launched task
            // has been awaited.
            using var compileCancelattion = new CancellationTokenSource();
            var cancellationToken = compileCancelattion.Token;
            if (timeout == 0)
            {
                await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(() => callback(cancellationToken),
                    compileCancelattion).WithAggregatedExceptions();
                return;
            }

            await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(
                () => _updatingProgramTaskManager.StartTaskWithDelay(callback, timeout, cancellationToken),
                compileCancelattion).WithAggregatedExceptions();
        }

        public ApplicationLayer.SchemeEditor.IVariablePageFactory CreateVariablePageFactory(DrawingDocument drawingDocument)
        {
            return _showViewServices.GetVariablePageFactory(drawingDocument, _sessionConfiguration.VariablesViewConfiguration.PageWithColumnsWidth, this);
        }

        public ApplicationLayer.SchemeEditor.IVariablePageFactory CreateVariablePageFactoryByProject()
        {
            return CreateVariablePageFactory(_view.GetProjectDocument());
        }

        /// <summary>
        /// Swaps the state object that EnableOnlineDebugMode and DisableOnlineDebugMode call to
        /// update the form.
        /// </summary>
        public void ChangeMainFormState(MainFormStates.BaseMainFormState newState) => _mainFormState = newState;

        /// <summary>
        /// Switches the form into online debug and attaches to the device. AggregateExceptions are
        /// mapped to messages after debug mode is turned off again. A DebugCommandException or a
        /// cancellation returns normally, while other failures surface to the caller as
        /// OperationCanceledException.
        /// </summary>
        public async Task EnableOnlineDebugMode(IOnlineDebuggingSchemeView debuggingSchemeView, Device device)
        {
            if (debuggingSchemeView == null)
            {
                throw new ArgumentNullException(nameof(debuggingSchemeView));
            }

            _mainFormState.HandleEnableOnlineDebugMode(_view);
            // The screen manager stays disabled for the whole session; DisableOnlineDebugMode
            // enables it again.
            VisualizationModule?.DisableScreenManager();

            var cancellation = new CancellationTokenSource();

            // Both ST build handlers share this one repository, so networks compiled for ST
            // functions and for function blocks end up in the same keeper.
            var keeper = new CompiledProgramNetworkRepository();
            var stFunctionEventHandler = new StFunctionBuildingStartedEventHandler(_stFunctionRepo, keeper);
            var stFunctionBlockEventHandler =
                new StFunctionBlockBuildingStartedEventHandler(_stFunctionBlockRepo, keeper, _standardFunctionBlockRepo);

            // The ST analysis, memory-size and compilation-completed handlers stay registered only
            // until the finally block disposes this registration.
            var registration = StartToAnalizeStComponents(stFunctionEventHandler, stFunctionBlockEventHandler, keeper,
                RegisterHandler<MemorySizeUsedChangedEvent>(
                        new ApplicationLayer.SchemeEditor.MemorySizeUsedEventHandler(_statusPanelIndicatorsPresenter).Handle)
                    .Union(RegisterAsyncHandler<CompilationCompletedEvent>(HandleCompilationCompletedEvent)));

            try
            {
                // Polling is stopped before attaching. It is restarted only by
                // DisableOnlineDebugMode, either on failure below or later through the
                // device-event handlers.
                await _pollDeviceService.StopPollingDevices().WithAggregatedExceptions();
                // The launcher receives the same token source whose token StartSchemeToOnlineDebug
                // checks.
                await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(() => StartSchemeToOnlineDebug(debuggingSchemeView, cancellation.Token), cancellation).WithAggregatedExceptions();
                // Reached only when the attach completed without an exception.
                debuggingSchemeView.ResetSelectableStepForAvailableDevices();
            }
            catch (AggregateException ex)
            {
                // Debug mode is turned off before the error is classified, so the form state,
                // screen manager and polling are restored on every failure path in this catch.
                DisableOnlineDebugMode(debuggingSchemeView);
                var baseException = ex.Flatten().GetBaseException();
                switch (baseException)
                {
                    // The program-disabled message is shown and the method then returns normally,
                    // so the caller sees no exception.
                    case DebugCommandException _:
                        MessageBoxEx.Show(Properties.Resources.OnlineDebug_ProgramIsDisabled, Brand.Current.AppTitle,
                            MessageBoxButtons.OK, JalmenexSystemImages.Error, _view.Window);
                        break;
                    // The exception's own message is shown, and the caller gets a plain
                    // cancellation instead of the original error.
                    case ProgramRelayFBD.DomainLayer.OnlineDebugging.OnlineDebuggingException _:
                        MessageBoxEx.Show(baseException.Message, Brand.Current.AppTitle,
                            MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, _view.Window);
                        throw new OperationCanceledException();
                    // A cancelled attach returns quietly after debug mode was disabled above.
                    case OperationCanceledException _:
                        return;
                    default:
                        // Unknown failures show the full ToString, including the stack trace,
                        // before being turned into a cancellation.
                        MessageBoxEx.Show(baseException.ToString(), Brand.Current.AppTitle,
                            MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, _view.Window);
                        throw new OperationCanceledException();

                }
            }
            finally
            {
                // Runs on every path, so the ST and compilation handlers never outlive one enable
                // attempt.
                cancellation.Dispose();
                registration.Dispose();
            }
        }


        /// <summary>
        /// Reverses EnableOnlineDebugMode in this order: the debugging service first, then the form
        /// state, then the screen manager, then polling. Polling is restarted without awaiting it,
        /// and only a faulted restart is reported, through the view's error message.
        /// </summary>
        public void DisableOnlineDebugMode(IOnlineDebuggingSchemeView debuggingSchemeView)
        {
            if (debuggingSchemeView == null)
            {
                throw new ArgumentNullException(nameof(debuggingSchemeView));
            }

            _onlineDebuggingService.DisableOnlineDebugMode(debuggingSchemeView);
            _mainFormState.HandleDisableOnlineDebugMode(_view);

            VisualizationModule?.EnableScreenManager();

            _pollDeviceService.StartPollingDevices().ContinueWith(t => { _view.SetErrorMessage(t.Exception.ToString()); }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Removes the tab while the document manager's events are suspended. The empty local
        /// handler is attached only around the removal and is detached after the events resume.
        /// </summary>
        public void HideDocumentTab(NUIDocument tab)
        {
            var manager = _view.DockManager.DocumentManager;
            manager.SuspendEvents();
            manager.DocumentClosed += OnHiddenDocumentClosed;
            manager.RemoveDocument(tab);
            manager.ResumeEvents();
            manager.DocumentClosed -= OnHiddenDocumentClosed;

            static void OnHiddenDocumentClosed(object sender, object args)
            {
            }
        }

        /// <summary>
        /// Does nothing if the tab is already present. Otherwise the previously active document is
        /// put back after the add, so showing a tab does not move the selection to it.
        /// </summary>
        public void ShowDocumentTab(NUIDocument tab)
        {
            var documentManager = _view.DockManager.DocumentManager;
            if (Array.IndexOf(documentManager.Documents, tab) >= 0)
            {
                return;
            }
            documentManager.SuspendEvents();
            var selectedItem = documentManager.ActiveDocument;
            documentManager.AddDocument(tab);
            documentManager.ActiveDocument = selectedItem;
            documentManager.ResumeEvents();
        }

        /// <summary>
        /// Device events are subscribed only while attached. Each of their handlers shows a message
        /// and turns debug mode off. A cancelled attach ends quietly. Other errors are rethrown.
        /// </summary>
        private async Task StartOnlineDebug(IOnlineDebuggingSchemeView debuggingSchemeView, CancellationToken token)
        {
            // The handlers are registered before the attach starts, so device events raised during
            // the attach are already handled.
            IDisposable[] eventRegistrations =
            {
            RegisterHandler<ProgramWasDisabledEvent>(OnProgramIsDisabled) ,
            RegisterHandler<DeviceNotAnsweredEvent>(OnDeviceNotAnswered),
            RegisterHandler<DeviceWasRestartedEvent>(OnDeviceWasRestarted),
            RegisterHandler<DeviceDataNotReadyEvent>(OnDeviceDataNotReady)
            };

            try
            {
                await debuggingSchemeView.AttachToDebugProgram(token).WithAggregatedExceptions();
            }
            catch (AggregateException ex)
            {
                // Only a cancellation at the root of the aggregate ends quietly; everything else
                // goes back to StartSchemeToOnlineDebug.
                if (ex.Flatten().GetBaseException() is OperationCanceledException)
                {
                    return;
                }

                throw;
            }
            finally
            {
                foreach (var registration in eventRegistrations)
                {
                    registration.Dispose();
                }
            }
        }

        private void OnDeviceDataNotReady(DeviceDataNotReadyEvent ev)
        {
            MessageBoxEx.Show(Properties.Resources.OnlineDebug_SomethingWentWrong, Brand.Current.AppTitle,
                MessageBoxButtons.OK, JalmenexSystemImages.Error, _view.Window);
            // The scheme view comes from the event, not from the caller of EnableOnlineDebugMode.
            DisableOnlineDebugMode(ev.DebuggingSchemeView);
        }

        private void OnDeviceWasRestarted(DeviceWasRestartedEvent deviceWasRestartedEvent)
        {
            MessageBoxEx.Show(Properties.Resources.OnlineDebug_DeviceWasRestarted, Brand.Current.AppTitle,
                MessageBoxButtons.OK, JalmenexSystemImages.Error, _view.Window);
            DisableOnlineDebugMode(deviceWasRestartedEvent.DebuggingSchemeView);
        }

        /// <summary>
        /// Runs as an async void event handler. It clears the connected description, disables debug
        /// mode and then shows a modal dialog whose presenter probes with DiscoveryDevice. Yes
        /// retries EnableOnlineDebugMode and ignores only cancellations; any other inner exception
        /// makes Handle throw, and that exception leaves this async void method.
        /// </summary>
        private async void OnDeviceNotAnswered(DeviceNotAnsweredEvent deviceNotAnsweredEvent)
        {
            var debuggingSchemeView = deviceNotAnsweredEvent.DebuggingSchemeView;
            // Resetting first means DiscoveryDevice reports false until something sets
            // ConnectedDescription again.
            _view.ResetConnectedDescription();
            DisableOnlineDebugMode(debuggingSchemeView);
            using var cancellation = new CancellationTokenSource();
            using var dlg = new PresentationLayer.DeviceNotAnsweredView(
                new ApplicationLayer.OnlineDebugging.DeviceNotAnsweredPresenter(
                    DiscoveryDevice, cancellation));
            var dialogResult = dlg.ShowDialog(_view.Window);
            switch (dialogResult)
            {
                case DialogResult.Yes:
                    try
                    {
                        await EnableOnlineDebugMode(debuggingSchemeView,
                            _view.Device).WithAggregatedExceptions();
                    }
                    catch (AggregateException exception)
                    {
                        exception.Flatten().Handle(item => item is OperationCanceledException);
                    }
                    break;
                // Cancel simply leaves debug mode off. Dialog results other than Yes, Cancel and
                // No are also ignored.
                case DialogResult.Cancel:
                    break;
                // No shows the follow-up instructions, and debug mode stays off.
                case DialogResult.No:
                    MessageBoxEx.Show(Properties.Resources.OnlineDebug_DeviceNotAnsweredStepTwo, Brand.Current.AppTitle,
                        MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, _view.Window);
                    break;
            }
        }

        /// <summary>
        /// Ignores the token and completes at once: true only while the view holds a connected
        /// description.
        /// </summary>
        private Task<bool> DiscoveryDevice(CancellationToken token) => Task.FromResult(_view.ConnectedDescription != null);

        private void OnProgramIsDisabled(ProgramWasDisabledEvent e)
        {
            MessageBoxEx.Show(Properties.Resources.OnlineDebug_ProgramIsDisabled, Brand.Current.AppTitle,
                MessageBoxButtons.OK, JalmenexSystemImages.Error, _view.Window);
            DisableOnlineDebugMode(e.DebuggingSchemeView);
        }

        /// <summary>
        /// Toggles the watch panel. It is valid only when the active view is a DrawingView that
        /// provides an enabled DrawingSimulationService; otherwise it throws
        /// InvalidOperationException and the flag is left unchanged.
        /// </summary>
        private void OnWatchPanelCommandClick(
            object sender, CommandEventArgs commandEventArgs)
        {
            if (!(_view.GetActiveView() is DrawingView))
            {
                throw new InvalidOperationException();
            }

            if (!(((_view.GetActiveView() as Nevron.Dom.INServiceProvider)?.GetServiceOfType(typeof(DrawingSimulationService))) is DrawingSimulationService drawingSimulationService)
                || !drawingSimulationService.Enabled)
            {
                throw new InvalidOperationException();
            }

            _watchPanelVisible = !_watchPanelVisible;
            FireWatchPanelVisibleChanged();
        }

        /// <summary>
        /// Cancellation requested before the start, or a directly thrown
        /// OperationCanceledException, ends quietly. An AggregateException is swallowed whenever
        /// the token was cancelled, whatever its inner exception, and is rethrown otherwise.
        /// </summary>
        private async Task StartSchemeToOnlineDebug(IOnlineDebuggingSchemeView schemeView, CancellationToken token)
        {
            try
            {
                token.ThrowIfCancellationRequested();
                await StartOnlineDebug(schemeView, token).WithAggregatedExceptions();
            }
            catch (OperationCanceledException)
            {
            }
            catch (AggregateException ex)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                throw;
            }
        }

        /// <summary>
        /// All failures, including a null document or a document without a history service, are
        /// shown through ShowErrorMessageWithDetails rather than thrown to the caller.
        /// </summary>
        public void DoUndo(IDocument document)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException(nameof(document));
                }

                var historyService = document.GetHistoryService() ?? throw new InvalidOperationException();
                // These two handlers are registered only while Undo runs. Reference-removed events
                // raised by the undo update the remote variable repository or are republished on
                // the event aggregator as VariableReferenceRemoved.
                using (RegisterHandler<VariableAsCommandReferenceFromVariableRemovedEvent>(ev =>
                new VariableReferenceEventHandler(new RemoteVariableModelRepository(_projectSettingsModelRepo)).Handle(ev)))
                using (RegisterHandler<VariableReferenceFromVisualizationRemovedEvent>(ev => _eventAggregator.Publish(new ProgramRelayFbd.Messages.Events.VariableReferenceRemoved(ev.TargetUniqueId, ev.VariableUniqueId))))
                    historyService.Undo();

                (document as Nevron.Diagram.NDocument)?.SmartRefreshAllViews();
            }
            catch (Exception ex)
            {
                ShowErrorMessageWithDetails(ex, null);
            }
        }

        /// <summary>
        /// Works like DoUndo but registers no reference-removal handlers around Redo.
        /// </summary>
        public void DoRedo(IDocument document)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException(nameof(document));
                }

                var historyService = document.GetHistoryService() ?? throw new InvalidOperationException();
                historyService.Redo();

                (document as Nevron.Diagram.NDocument)?.SmartRefreshAllViews();
            }
            catch (Exception ex)
            {
                ShowErrorMessageWithDetails(ex, null);
            }
        }

        /// <summary>
        /// Deploys the device target with this presenter's deploy handler attached only for that
        /// call. It then clears macro templates, creates the project, and stores the
        /// project-modified registration on the result, so the result holds that subscription. A
        /// missing visualization library is reported as VisualizationLibNotFoundException, and the
        /// device options command runs last.
        /// </summary>
        public OpenedOrCreatedProject CreateNewProject(DeviceDescription deviceDescription)
        {
            using (RegisterHandler<DeviceTargetWasDeployedEvent>(Handle))
            {
                _deployMainDeviceTarget.DeployByDevValue(deviceDescription.Dev);
            }

            RemoveAllMacroTemplates();

            var result = _createNewProjectService.CreateByDeviceDescription(deviceDescription, this, this, _stContextProcessor, new DefaultUpdateProgramService(_view), this, _importComponentToProjectService);

            result.ProjectModifiedEventRegistered =
                RegisterHandler<ProjectModifiedEvent>(
                    _ => { SetModifiedProject(); });

            try
            {
                // The screens manager is initialized with true only when the description's home
                // page parses to FirstScreen.
                VisualizationModule?.InitializeScreensManager(GetHomePage(deviceDescription) == HomePage.FirstScreen);
            }
            catch (InvalidOperationException exception)
            {
                throw new ApplicationLayer.ContainersVer2.VisualizationLibNotFoundException(exception.Message);
            }

            DeviceOptionsCreateCommand.Execute();
            return result;
        }

        public IDeviceTarget GetDeviceTarget(string devParameterValue)
        {
            return _deviceTargetRepo.GetByDevValue(devParameterValue);
        }

        public IDeviceTarget GetMacroTarget()
        {
            return _deviceTargetRepo.GetMacroTarget();
        }

        /// <summary>
        /// True only for a graphics display whose type is Graphics4Bit; text displays and other
        /// graphics types return false.
        /// </summary>
        public bool DeviceWithSlotDisplayType(DeviceDescription deviceDescription)
        {
            return (deviceDescription.DeviceFamily.Display is GraphicsDisplay graphicsDisplay) && (graphicsDisplay.GraphicsDisplayType == GraphicsDisplay.GraphicsType.Graphics4Bit);
        }

        /// <summary>
        /// An ST document reports its code element as closed. A project drawing document reports
        /// project closure and is disposed here. Other documents only clear CurrentDocumentView,
        /// which is reset in every case.
        /// </summary>
        public void OnDocumentClosed(IDocument document)
        {
            switch (document)
            {
                case ProgramRelayFBD.InfrastructureLayer.Adapters.ST.Document stDocument:
                    _documentClosedHandler.HandleCalledProgramElementClosed(stDocument.CodeElementId);
                    break;
                case DrawingDocument drawingDocument when ProjectDocumentTypeSpecification.Instance.IsSatisfied(drawingDocument.GetType()):
                    _documentClosedHandler.HandleProjectClosedEvent(_view.LibraryPresenter);
                    drawingDocument.Dispose();
                    break;
            }
            CurrentDocumentView = null;
        }

        /// <summary>
        /// Enum.TryParse is case-sensitive by default and also accepts numeric strings. A null or
        /// unmatched value, for example "firstscreen", falls back to ProjectScheme.
        /// </summary>
        private static HomePage GetHomePage(DeviceDescription deviceDescription)
        {
            if (Enum.TryParse(deviceDescription.HomePage, out HomePage enumValue))
            {
                return enumValue;
            }

            return HomePage.ProjectScheme;
        }

        /// <summary>
        /// Returns a new handler on each call, built on the device module repository, the event
        /// aggregator and the view.
        /// </summary>
        public IDeviceExtensionEventsHandler GetDeviceExtensionEventsHandler()
        {
            return new ApplicationLayer.ContainersVer2.
                DeviceExtensionEventsHandler(_deviceModuleTargetRepository, _eventAggregator, new ApplicationLayer.ContainersVer2.RemoveDeviceExtensionService(), _view, _projectSettingsModelRepo);
        }

        /// <summary>
        /// Adds the module's input and output elements to the project document with the history
        /// manager paused around the creation. A null module description throws
        /// InvalidOperationException naming moduleInfo.HardwareDev.
        /// </summary>
        public void AddDeviceModuleElements(IDeviceModuleModelInfo moduleInfo, DeviceDescription moduleDescription)
        {
            if (moduleDescription == null)
            {
                throw new InvalidOperationException(string.Format(
                    Jalmenex.ExternalInterfaces.Properties.Resources.ModuleDescriptionNotFound, moduleInfo.HardwareDev));
            }
            var document = View.GetProjectDocument();
            var factory = new DeviceModulesInOutFactory(moduleDescription, moduleInfo,
                _containerTemplateRepository, _descriptionItemRepository, _currentDeviceDescription, _projectSettingsModelRepo);
            var historyManager = document.GetServiceOfType(typeof(Jalmenex.ExternalInterfaces.HistoryManager));
            historyManager.Pause();
            factory.CreateInputsOutputs(document);
            historyManager.Resume();
        }
    }
}

/*
 * Runs the commands an external client sends over a pipe (open a project, store a project into the
 * device, connect to a device on a port, exit) and manages the editor's document tabs. Each pipe
 * handler answers through a string callback, either with the command name plus its argument or
 * with a message formatted by the Failure resource. Tabs are created per document kind, wired to
 * node-inserted and modified events, and unwired when the tab is disposed. Opening an ST function
 * or block first looks for an existing tab, then asks the edit service and turns its exceptions
 * into message boxes. CloseProject empties the shared repositories that the tabs and compilers
 * read.
 */
using DomainTemplates;
using MVP;
using SettingPort = ProgramRelayFBD.SettingSerialPort.SettingPort;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using CommandProcessor;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.ApplicationLayer.ST.Exporting;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.Macroes;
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
using System.Xml.Serialization;
using Control = System.Windows.Forms.Control;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed partial class FormPresenter
        : BasePresenter<IFormView>
        , IConfigurationParameters
        , IPipeCommands
        , INotifyPropertyChanged
        , ISelectVariableService
        , IProjectSettingsFacade
        , IDeviceDescriptor
        , INetworkDevicesInfo
        , IProjectModifier
        , IShowingMessage
        , IMacroesLoader
        , IMainPresenter
        , ISchemeDocumentCollection
        , ISimulationController
        , IElementEditorPresenter
        , DomainTemplates.IDomainEventHandler<DeviceTargetWasDeployedEvent>
        , ILoadVisualizationModuleService
    {
        /// <summary>
        /// Runs as async void, so every failure must be caught inside and reported through the
        /// callback. The success reply is sent only after the opened project has been compiled.
        /// </summary>
        async void OnOpenProject(string fileName, Action<string> callback)
        {
            try
            {
                // Every message the serializer writes to this stream is sent to the client as a
                // failure reply.
                var streamOut = new PipeErrorStreamOut(message =>
                {
                    callback(string.Format(Resources.Failure, message));
                });
                // The cast with `as` turns any other result type into null, which the next check
                // rejects.
                var document = await _serializationPresenter
                    .OpenFileProjectAsync(fileName, streamOut)
                    .WithAggregatedExceptions() as DrawingDocument;
                
                if (document == null)
                {
                    // Raised only to reach the catch below, which sends the failure reply.
                    throw new InvalidOperationException();
                }

                // The cast requires the active view to be a DrawingView; any other view throws
                // InvalidCastException, which is reported as a failure.
                var drawingView = (DrawingView) _view.GetActiveView();

                var compiler = document.CreateCompiler(drawingView, true);

                // Both handlers are registered only while this compilation runs. Memory-size
                // events update the status panel indicators, and completion goes to
                // HandleCompilationCompletedEvent. Disposing the union removes both, whether
                // RunAsync finishes or throws.
                using (var handlerRegistrations =
                    DomainEvents.RegisterHandler<MemorySizeUsedChangedEvent>(new MemorySizeUsedEventHandler(_statusPanelIndicatorsPresenter)
                        .Handle).Union(
                        DomainEvents.RegisterAsyncHandler<CompilationCompletedEvent>(HandleCompilationCompletedEvent)))
                using (var memory = new MemoryStream())
                {
                    // The compiled output goes into a memory stream that is disposed right after,
                    // so only the events raised while compiling are used here.
                    await compiler.RunAsync(memory);
                }

                callback("OpenProject " + fileName);
            }
            catch (Exception ex)
            {
                // GetBaseException gives the innermost exception, so the client sees the root
                // cause rather than a wrapper.
                callback(string.Format(Resources.Failure, ex.GetBaseException()));
            }
        }

        /// <summary>
        /// Returns as soon as the open has started. The continuation on _currentTaskScheduler does
        /// the rest, and its task is not awaited here, so every reply comes from inside the
        /// continuation.
        /// </summary>
        void OnStoreProject(string fileName, Action<string> callback)
        {
            var streamOut = new PipeErrorStreamOut(message =>
                callback(string.Format(Resources.Failure, message)));

            _serializationPresenter
                .OpenFileProjectAsync(fileName, streamOut)
                .ContinueWith(async task =>
                {
                    // Awaiting the finished open task rethrows any exception from opening, so the
                    // catch below reports it.
                    try
                    {
                        // A project that does not open is answered as a failure by its file name,
                        // and nothing is written into the device.
                        if (await task is not DrawingDocument)
                        {
                            callback(string.Format(Resources.Failure, string.Format(Resources.CanNotOpeFile, fileName)));
                            return;
                        }

                        // The success reply is sent only once the program is in the device.
                        await StoreProgramToDeviceAsync(streamOut,
                            CreateProgrammingController(new DeviceCommunication(_view.Device, _currentDeviceDescription)),
                            () => callback("StoreProject " + fileName));
                    }
                    catch (Exception ex)
                    {
                        callback(string.Format(Resources.Failure, ex.GetBaseException()));
                    }
                }, _currentTaskScheduler);
        }

        async void OnSettingPort(SettingPort settings, Action<string> callback)
        {
            // Polling is stopped before the port and baud rate change, so no poll runs on a
            // half-changed configuration.
            await _pollDeviceService.StopPollingDevices();

            var device = _view.Device;
            device.PortName = settings.Port;
            // Convert.ToInt32 parses the baud rate text, e.g. "9600" becomes 9600.
            device.BaudRate = Convert.ToInt32(settings.bPS);

            // Flag shared by the timeout and the polling callback: 0 means no device has answered
            // yet, 1 means one has, 2 means the timeout has reported that none did.
            var replyState = 0;

            if (callback != null)
                TaskScheduler.Default.Delay(5000, () =>
                {
                    // Reports only if it changes the flag from 0 to 2. If a device already set 1,
                    // the timeout stays silent.
                    if (Interlocked.CompareExchange(ref replyState, 2, 0) != 0) return;
                    callback(string.Format(Resources.Failure, Resources.DeviceNotFound));
                });

            _pollDeviceService.StartPollingDevices(deviceDescription =>
            {
                // A null description is skipped, so only a real device can claim the reply. Once
                // the callback is cleared, later polls return here without touching the flag.
                if (callback == null || deviceDescription == null) return;

                // The flag is set before replying, so the timeout sees 1 and stays silent; once
                // the timeout has set it, the device is not reported.
                if (Interlocked.CompareExchange(ref replyState, 1, 0) != 0) return;

                callback("ConnectToDevice " + deviceDescription.Name);
                // Clearing the captured callback stops later polling results from replying again.
                // The timeout lambda shares this variable, but it returns on the flag before it
                // would use it.
                callback = null;
            });
        }

        public IPipeCommand GetExitCommand()
        {
            // The returned command calls OnExit with its own reply callback when it is executed.
            return new ExitCommand(OnExit);
        }

        /// <summary>
        /// The client is answered first; the main window then closes on its own thread.
        /// </summary>
        void OnExit(Action<string> callback)
        {
            callback("Exit");
            _view.Window.BeginInvoke(new Action(_view.Window.Close));
        }

        public IPipeCommand GetConnectToDeviceCommand(SettingPort settings)
        {
            // Each Get...Command method only wraps its arguments and handler in a command object.
            // The handler runs later, when the command executes.
            return new ConnectToDeviceCommand(settings, OnSettingPort);
        }

        public IPipeCommand GetStoreProjectCommand(string fileName)
        {
            return new StoreProjectCommand(fileName, OnStoreProject);
        }

        public IPipeCommand GetOpenProjectCommand(string fileName)
        {
            return new OpenProjectCommand(fileName, OnOpenProject);
        }

        public IEnumerable<IParameter> GetConfigurationParameters()
        {
            // One factory is shared by every model info. Parameters from all project settings
            // models are flattened into one sequence.
            var parametersFactory = new DeviceParameterFactory();
            return _projectSettingsModelRepo
                .GetAll()
                .GetAllModelInfos()
                .SelectMany(item => item.GetDeviceParameters(parametersFactory))
                .Cast<Parameter>();
        }

        public void ValidateParameters(IDeviceCommunication deviceCommunication) { }

        internal void CloseProject()
        {
            // Device settings are reset first. The deployment cleanup for the current device's
            // target comes last, and is skipped when GetDeviceTarget returns null.
            ResetDeviceSettings();
            _mappingParameterRepository.Clear();
            _drawingDocumentRepo.Clear();
            DisposeVisualizationModule();
            ResetManagersToVariablePanel();
            _stFunctionRepo.Clear();
            _stFunctionBlockRepo.Clear();
            _functionMetaDataRepo.Clear();
            _functionBlockMetaDataRepo.Clear();
            _standardFunctionBlockRepo.Clear();
            _variableUniqueIdModificatorRepository.Clear();
            _parametersFromContainersMatchingRepository.Clear();
            // The added toolbar buttons are removed from the main view before the list is cleared,
            // because the removal service reads that list.
            new RemoveToolbarButtonsService().RemoveFromMainView(_toolbarButtonsFromOtherContexts, _view);
            _toolbarButtonsFromOtherContexts.Clear();
            UnregisterUsagesPanel();
            _containerTemplateRepository.Clear();
            GetDeviceTarget(_currentDeviceDescription.Dev)?.CleanupDeployment();
        }

        internal bool AnySimulatorEnabled(IEnumerable<NUIDocument> nuiDocuments)
        {
            // True when at least one tab's main view is a DrawingView with its simulator enabled
            // and its document can be serialized. Tabs without a main view are skipped.
            return nuiDocuments
                .Select(item => GetMainView(item))
                .Where(view => view != null)
                .Select(view => new {view, drawingView = view as DrawingView})
                .Select(views => new {views, document = views.view.Document})
                .Where(entry => entry.views.drawingView != null
                            && entry.views.drawingView.IsEnabledSimulator
                            && _view.SerializationPresenter.CanSerialize(entry.document))
                .Select(entry => entry.document)
                .Any();
        }

        internal IDictionary<string, string> GetHelpPages()
        {
            // The map is cached after the first successful read. When the file was missing,
            // _helpPages stays null and the next call tries again.
            if (_helpPages != null) return _helpPages;

            var xmlSerializer = new XmlSerializer(typeof(List<HelpPageCollectionItem>));

            Stream stream = null;
            try
            {
                // The help file is looked up in the application's base directory, under the name
                // the current brand supplies.
                stream = File.OpenRead(Path.Combine($"{AppDomain.CurrentDomain.BaseDirectory}", Brand.Current.GetHelpPagesName()));

                _helpPages = ((List<HelpPageCollectionItem>) xmlSerializer.Deserialize(stream))
                    .ToDictionary(key => key.Id, element => element.FileName);                
            }
            catch (FileNotFoundException)
            {
            }
            finally
            {
                // The finally block disposes the stream even when deserialization throws.
                stream?.Dispose();
            }

            return _helpPages;
        }

        internal async Task FlashControl(Control control, Control other)
        {
            // Focus moves to the other control and back twice, 150 ms apart: about 600 ms in all,
            // ending on control.
            control.Focus();
            for (var i = 0; i < 2; i++)
            {
                await Task.Delay(150);
                other.Focus();
                await Task.Delay(150);
                control.Focus();
            }
        }

        private void FireUpdatesStatusPanelShowing()
        {
            // Each Fire method does nothing when no handler is attached.
            UpdatesStatusPanelShowing?.Invoke(this, EventArgs.Empty);
        }

        private void FireSimulatorTimeCycleChanged(uint timeCycle)
        {
            SimulatorTimeCycleChanged?.Invoke(this, timeCycle);
        }

        private void FireDocumentAdded(NUIDocument document)
        {
            DocumentAdded?.Invoke(this, document);
        }

        private void FireWatchPanelVisibleChanged()
        {
            WatchPanelVisibleChanged?.Invoke(this, EventArgs.Empty);
        }

        internal ToolStripItem HitTestStatusPanel(Point mousePosition, IEnumerable<ToolStripItem> panels)
        {
            return panels.FirstOrDefault(item => item.Bounds.Contains(mousePosition));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnPropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> action)
        {
            // Derives the name from a lambda, so `() => Foo` raises PropertyChanged for "Foo".
            var propertyName = GetPropertyName(action);
            OnPropertyChanged(propertyName);
        }

        private static string GetPropertyName<T>(System.Linq.Expressions.Expression<Func<T>> action)
        {
            // The lambda body must be a member access; any other expression throws
            // InvalidCastException here.
            var expression = (System.Linq.Expressions.MemberExpression)action.Body;
            return expression.Member.Name;
        }

        public async Task ShowDocumentEditor(Guid documentId, Action<string> failedCallback = null)
        {
            try
            {
                // Only AggregateException is caught, so errors reach this handler through
                // WithAggregatedExceptions. Cancellation and InvalidOperationException are handled
                // below, and anything else is rethrown.
                await GetOpenDocumentAsync(documentId, failedCallback)
                    .WithAggregatedExceptions();
            }
            catch (AggregateException ex)
            {
                if (!HandleMacroEditError(ex)) throw;
            }
        }

        private async Task<NUIDocument> GetOpenDocumentAsync(Guid documentId, Action<string> failedCallback = null)
        {
            // The wait cursor is restored in the finally block, whether the document comes from an
            // open tab, a new load or an exception.
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                // A document that is already open is only brought to the front, so no second tab
                // is created for it.
                var openedDocument = FindAmongOpenedDocuments(documentId);

                if (openedDocument != null)
                {
                    _view.DockManager.DocumentManager.ActiveDocument = openedDocument;

                    return openedDocument;
                }

                // The collector is cleared before loading, so only warnings from this open are
                // reported.
                WarningCollector.Clear();

                var nuiDocument = await _serializationPresenter.OpenMacroAsync(documentId, _view)
                    .WithAggregatedExceptions();

                // Warnings are joined with "<br/>" and passed to failedCallback; when none were
                // collected, the callback is not called.
                var warnings = WarningCollector.Get("<br/>");

                if (!string.IsNullOrEmpty(warnings))
                {
                    failedCallback?.Invoke(warnings);
                }

                return nuiDocument;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private bool HandleMacroEditError(AggregateException ex)
        {
            // Flatten unwraps nested aggregates before the innermost exception is taken. A true
            // result means the error was handled and must not be rethrown.
            var baseException = ex.Flatten().GetBaseException();

            switch (baseException)
            {
                case OperationCanceledException _:
                {
                    // A cancelled open counts as handled and shows nothing.
                    return true;
                }

                case InvalidOperationException invalidOperationException:
                {
                    MessageBoxEx.Show(invalidOperationException.Message, Brand.Current.AppTitle,
                        buttons: MessageBoxButtons.OK,
                        image: JalmenexSystemImages.Error,
                        owner: _view.Window);

                    return true;
                }
            }

            return false;
        }

        public void AddTabOfProjectDocument(DrawingDocument document, string nameDocument, bool isNewDocument = false)
        {
            // The tab's caption is the document's title, which the tab keeps when it is updated.
            document.Title = nameDocument;
            AddTabDocument(document, nameDocument, isNewDocument);
            // The registrations are keyed by document, so reopening the same document replaces the
            // previous list. ToList runs Register immediately.
            _domainEventRegistrations[document] = new DomainEventRegistrator(document, this).Register().ToList();
        }

        public void ShowDocumentByFunctionId(Guid functionId,
            int startLine = 0, int startColumn = 0, int endLine = 0, int endColumn = 0)
        {
            // Looks for an open ST editor whose code element id matches. SingleOrDefault throws if
            // two tabs match.
            var doc = _view.DockManager.DocumentManager.Documents.SingleOrDefault(doc =>
                doc.Client is EditorAdapter && ((Document)((EditorAdapter) doc.Client).Document).CodeElementId == functionId);

            if (doc != null)
            {
                _view.DockManager.DocumentManager.ActiveDocument = doc;
                return;
            }

            try
            {
                // The zero defaults give an empty text selection. The edit service opens the
                // function and applies the selection.
                _editCalledProgramElementService.EditByFunctionId(functionId,
                    new TextSelectionData(startLine, startColumn, endLine, endColumn));
            }
            catch (ContractException ex)
            {
                // A wrong password is shown as an error. Contract and not-found failures are shown
                // as warnings, and InvalidOperationException is shown with details.
                ShowMessage(ex.GetBaseException().Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
            }
            catch (DomainLayer.ST.FunctionNotFoundException ex)
            {
                ShowMessage(ex.Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
            }
            catch (DomainLayer.ST.WrongPasswordException ex)
            {
                ShowMessage(ex.Message, MessageBoxButtons.OK, JalmenexSystemImages.Error);
            }
            catch (InvalidOperationException exception)
            {
                ShowErrorMessageWithDetails(exception);
            }
        }

        public void ShowDocumentByFunctionBlockId(Guid functionBlockId,
            int startLine = 0, int startColumn = 0, int endLine = 0, int endColumn = 0)
        {
            // Mirrors ShowDocumentByFunctionId, but for function blocks and their not-found
            // exception.
            var doc = _view.DockManager.DocumentManager.Documents.SingleOrDefault(doc =>
                doc.Client is EditorAdapter && ((Document)((EditorAdapter) doc.Client).Document).CodeElementId == functionBlockId);

            if (doc != null)
            {
                _view.DockManager.DocumentManager.ActiveDocument = doc;
                return;
            }

            try
            {
                _editCalledProgramElementService.EditByFunctionBlockId(functionBlockId,
                    new TextSelectionData(startLine, startColumn, endLine, endColumn));
            }
            catch (ContractException ex)
            {
                ShowMessage(ex.GetBaseException().Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
            }
            catch (FunctionBlockNotFoundException ex)
            {
                ShowMessage(ex.Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
            }
            catch (DomainLayer.ST.WrongPasswordException ex)
            {
                ShowMessage(ex.Message, MessageBoxButtons.OK, JalmenexSystemImages.Error);
            }
            catch (InvalidOperationException exception)
            {
                ShowErrorMessageWithDetails(exception);
            }
        }

        public async Task UpdateStFunctionElementOnScheme(Guid uniqueId,
            StFunctionElement oldStFunctionElement,
            DrawingDocument drawingDocument)
        {
            // Replacing the element on the scheme is delegated to the update service, which also
            // receives the element initialization service.
            await _updateStComponentOnSchemeService
                .UpdateFunction(uniqueId, oldStFunctionElement, drawingDocument, _initializeElementService);
        }

        public async Task UpdateStFunctionBlockElementOnScheme(Guid uniqueId,
            StFunctionBlockElement oldStFunctionBlockElement,
            DrawingDocument drawingDocument)
        {
            await _updateStComponentOnSchemeService
                .UpdateFunctionBlock(uniqueId, oldStFunctionBlockElement, drawingDocument, _initializeElementService);
        }

        public NUIDocument AddTabOfMacroDocument(DrawingDocument document, string nameDocument, bool isNewDocument)
        {
            // Unlike AddTabOfProjectDocument, this neither sets the title nor registers domain
            // event handlers for the document.
            return AddTabDocument(document, nameDocument, isNewDocument);
        }

        private NUIDocument AddTabDocument(DrawingDocument document, string nameDocument, bool isNewDocument)
        {
            // Macros get their own container with a new SimulationVariableRepository. Any other
            // document shares the project's simulation variable repository. The Macro arm must
            // come before the discard arm, which matches every non-null document.
            var control = document switch
            {
                Macro _ => new MacroContainerFactory(_serializationPresenter, _timeSource, 
                        _compilationTaskLauncher, _truncateNameToMaxLengthService)
                    .Create(document, this, _debuggingSettings, _eventAggregator, new SimulationVariableRepository(),
                        _compilerFactoryResolver, _projectSettingsModelRepo, _drawingDocumentRepo, _clipboardTool,
                        _deviceTargetRepo, _variableUniqueIdModificatorSerializer, 
                        _exportStComponentsToClipboardService,
                        _stFunctionRepo, _stFunctionBlockRepo, _selectSimulationVariableService,
                        _variableReferenceService),
                null => throw new NotSupportedException(),
                _ => new MainContainerFactory(_timeSource, _compilationTaskLauncher, _truncateNameToMaxLengthService).Create(document, this, _debuggingSettings,
                    _eventAggregator,
                    _projectSimulationVariableRepo, _compilerFactoryResolver, _projectSettingsModelRepo,
                    _drawingDocumentRepo, _clipboardTool, _deviceTargetRepo, 
                    _variableUniqueIdModificatorSerializer, 
                    _exportStComponentsToClipboardService,
                    _stFunctionRepo, _stFunctionBlockRepo, _selectSimulationVariableService,
                    _variableReferenceService),
            };

            var nuiDocument = new NUIDocument(nameDocument)
            {
                Client = control
            };

            // Subscribers are told about the tab before a new document's inputs and outputs are
            // created.
            FireDocumentAdded(nuiDocument);

            if (isNewDocument)
            {
                foreach (var view in document.Views.OfType<NDrawingView>())
                {
                    // A new document starts unzoomed in every drawing view.
                    view.ScaleX = 1;
                    view.ScaleY = 1;
                }

                // Between BeginInit and EndInit, the inputs and outputs are created and the size
                // is fitted as one initialization.
                document.BeginInit();

                try
                {
                    document.CreateInputsOutputs();
                }
                catch (InvalidOperationException exception)
                {
                    // A failure to create inputs and outputs is shown, but initialization
                    // continues, so EndInit still runs.
                    ShowMessage(exception.Message, MessageBoxButtons.OK, JalmenexSystemImages.Error);
                }

                // The document keeps its width, and its height is fitted to the content starting
                // from 100, with empty margins.
                document.SizeToContent(new NSizeF(document.Width, 100), new NMargins());

                document.EndInit();
            }

            document.EventSinkService.NodeInserted += OnDocumentEventSinkServiceNodeInserted;
            _view.AttachToModifiedEvent(document);

            // The handlers are removed when the tab is disposed, so the document no longer calls
            // into this presenter and the window once its tab has closed.
            nuiDocument.Disposed += (_, __) =>
            {
                document.EventSinkService.NodeInserted -= OnDocumentEventSinkServiceNodeInserted;
                _view.DetachFromModifiedEvent(document);
            };

            return nuiDocument;
        }

        private async void OnDocumentEventSinkServiceNodeInserted(Nevron.Dom.NChildNodeEventArgs e)
        {
            // Only nodes inserted directly into a layer of a DrawingDocument are handled; all
            // others are ignored.
            var document = (e.Node as Nevron.Diagram.NLayer)?.RootNode as DrawingDocument;

            if (document == null) return;

            // Runs as async void on the event, so an exception from the insertion handling is not
            // returned to the event source.
            await document.HandleNodeInsertedEvent(e.Child, _initializeElementService)
                .WithAggregatedExceptions();
        }
        
        internal IDisposable CreateWaitCursor()
        {
            // The caller must dispose the returned object to end the wait cursor.
            return _addOnsInstallerFacade.CreateWaitCursor();
        }
    }
}

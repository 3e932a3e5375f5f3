/*
 * Carries the main presenter's window-level commands: it builds and shows the component manager
 * and variables table dialogs, drives the simulator, scrolls to and closes diagram documents in
 * the dock manager, and shows messages, key files and project properties. Most methods read the
 * active view or project document from _view, and either return quietly or throw when that is
 * absent. Compilation and simulation steps go through one shared task launcher, which cancels the
 * previous task before it starts the next. Domain event handlers are registered only for the
 * length of a call and removed when it ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DomainTemplates;
using MVP;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Jalmenex.Compiling;
using Jalmenex.ControlLibrary;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.DeviceConfigMetadataReaders;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.NetObjectTree;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.ApplicationLayer.Presenters;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor.Commands;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ProjectFile;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.Entities;
using ProgramRelayFBD.DomainLayer.Entities.Commands;
using ProgramRelayFBD.DomainLayer.Enums;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.OnlineResources;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.DomainLayer.Variables;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Ioc;
using ProgramRelayFBD.InfrastructureLayer.SchemeEditor;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.PresentationLayer.Presenters;
using ProgramRelayFBD.PresentationLayer.Views;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Services;
using ProgramRelayFBD.Simulator;
using ProgramRelayFBD.Variables;
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed partial class FormPresenter:
        #region Базовый класс и реализуемые интефейсы
        BasePresenter<IFormView>, IConfigurationParameters, IPipeCommands, INotifyPropertyChanged, ISelectVariableService, IProjectSettingsFacade, IDeviceDescriptor, INetworkDevicesInfo, IProjectModifier, IShowingMessage,
        #endregion Базовый класс и реализуемые интефейсы
        IMacroesLoader, IMainPresenter, ISchemeDocumentCollection, ISimulationController, IElementEditorPresenter, IDomainEventHandler<DeviceTargetWasDeployedEvent>, ILoadVisualizationModuleService
    {
        /// <summary>
        /// Builds two independent halves, online and local library, each with its own header
        /// checkbox cell, and joins them in one manager presenter. Both halves report through the
        /// same HidingOuputLogPresenter. The device template repository is deserialized before the
        /// window is shown, so the library presenter sees the templates that are currently on disk.
        /// </summary>
        internal async Task ShowComponentManager()
        {
            // One output-log presenter is handed to the online presenter, the library presenter
            // and the adapter, so all their messages end up in the same log.
            var projectResultService = new HidingOuputLogPresenter();
            // This header cell is passed both to the online presenter and to
            // ComponentManagerPresenter, which lets the manager reach the same checkbox column
            // that the online grid uses.
            var onlineComponentToCheckBoxes = new CustomDataGridViewCheckBoxColumnHeaderCell();

            // The specification checks a component against the drawing, template, ST function and
            // ST function block repositories. It is shared by the load-from-base and
            // load-to-project services.
            var onlineComponentInProject = new OnlineComponentInProjectSpecification(_drawingDocumentRepo, _deviceTemplateRepository, _stFunctionRepo, _stFunctionBlockRepo);
            var loadFromProject = new LoadComponentsFromOnlineBaseService(onlineComponentInProject, _componentsStatusSynchronizer, _onlineComponentDeserializer, _onlineProxy, _onlineBasePathsProvider);
            var loadOnlineComponentPresenter = new LoadOnlineComponentsToProjectService(_loadFileService, _importComponentToProjectService, _deviceTemplateRepository, _readFileFromServerService, onlineComponentInProject, _analytics, _metaDataReadersChain, _onlineBasePathsProvider);
            // The device description comes from the current project document; with no project
            // open, null is passed.
            var onlinePresenter = new OnlineComponentManagerPresenter(onlineComponentToCheckBoxes, projectResultService, _loadOnlineComponentsToLocalLibrary, loadFromProject, loadOnlineComponentPresenter, _displayComponentDataService,
                                                                      _view.GetProjectDocument()?.DeviceDescription);

            var libraryComponentToCheckBoxes = new CustomDataGridViewCheckBoxColumnHeaderCell();
            // A separate existence specification for the local library side. The import service,
            // the library presenter and the loaded-event handler all use this same instance.
            var componentMetaDataAlreadyExistsSpecification = new ComponentMetaDataAlreadyExistsSpecification(_drawingDocumentRepo, _deviceTemplateRepository, _stFunctionRepo, _stFunctionBlockRepo);
            var importFromLocalLibraryToProjectService = new ImportFromLocalLibraryToProjectService(_deviceTemplateRepository, _copyFileService, componentMetaDataAlreadyExistsSpecification, _importComponentToProjectService);
            var libraryPresenter = new ComponentLibraryPresenter(libraryComponentToCheckBoxes, projectResultService, _componentsStatusSynchronizer, _readFromFileService, _metaDataReadersChain,
                                                                 importFromLocalLibraryToProjectService, _initializeLocalLibraryService, _importComponentsToLocalLibrary, _exportComponentsFromLocalLibraryService,
                                                                 componentMetaDataAlreadyExistsSpecification,
                                                                 _removeComponentsService, _view.GetProjectDocument()?.DeviceDescription);

            var componentManagerPresenter = new ComponentManagerPresenter(onlinePresenter, onlineComponentToCheckBoxes, libraryPresenter, libraryComponentToCheckBoxes);
            // The adapter gets this presenter as its owner object, plus the main window handle for
            // dialogs.
            var componentManagerAdapter = new ComponentManagerAdapter(_showComponentManager, this, componentManagerPresenter, projectResultService, ((IWindow) _view).Window);

            // Handles components arriving from the online base by updating the library presenter,
            // with the same existence rule the library uses.
            var componentsLoadedEventHandler = new OnlineComponentLoadedEventHandler(libraryPresenter, componentMetaDataAlreadyExistsSpecification);
            // Awaited before Show; reordering these lines would open the window over a repository
            // that has not been refreshed yet.
            await _deviceTemplateRepository.Deserialize(_readFromFileService, _metaDataReadersChain, projectResultService, componentMetaDataAlreadyExistsSpecification);
            await _showComponentManagerService.Show(libraryPresenter, onlinePresenter, componentManagerAdapter, componentsLoadedEventHandler);
        }

        internal void ShowVariablesTable()
        {
            // Only a scheme view carries a DrawingDocument. With any other active view, or none,
            // the command does nothing.
            if (!(_view.GetActiveView() is ISchemeView schemeView))
                return;

            DrawingDocument drawingDocument = schemeView.GetDocument();

            // A null page means no particular table page is requested.
            ShowVariablesTable(drawingDocument, null);
        }

        /// <summary>
        /// Wires the variable table services over the drawing's ManagerInfoVariables, shows the
        /// manager, and then releases pages and event registrations. The presenter itself is
        /// disposed by its using declaration when the method exits, which is after the finally
        /// block.
        /// </summary>
        internal void ShowVariablesTable(DrawingDocument drawing, string? textNullablePage)
        {
            ConfigVariablesViewModel configVariablesViewModel = _sessionConfiguration.VariablesViewConfiguration;
            // The pages are materialized with ToList so the same instances are shown and are later
            // disposed in the finally block.
            var pages = new DefaultTablePagesFactory(this, _projectSettingsModelRepo).Create(drawing).ToList();

            VariableInfoManager variableInfoManager = drawing.ManagerInfoVariables;

            // Text typed in the network variable panel is checked against the current device's
            // code page.
            var networkVariableExtensionPanelPresenter = new NetworkVariableExtensionPanelPresenter(new ValidateTextByCodePageService(_currentDeviceDescription.CodePage));

            var updateCatalogSectionService = new UpdateCatalogSectionService(drawing.ManagerInfoVariables);
            // Adding array elements also updates the catalog section through
            // updateCatalogSectionService.
            var addArrayElementService = new AddArrayElementService(drawing, updateCatalogSectionService);
            var deleteVariableService = new DeleteVariableService(drawing.ManagerInfoVariables);
            // Changing an array range combines parsing, adding and deleting elements, and updating
            // references, so it needs the two services built above.
            var changeArrayRangeService = new ChangeArrayRangeService(drawing.ManagerInfoVariables, _variableReferenceService, addArrayElementService, deleteVariableService,
                                                                      new ArrayRangeParser());

            var changeArrayElementTypeService = new ChangeArrayElementTypeService(drawing.ManagerInfoVariables, _variableReferenceService);

            using ManagerVariablesPresenter data = CreateManagerVariablesPresenter(pages, null, textNullablePage, variableInfoManager,
                                                                                   networkVariableExtensionPanelPresenter,
                                                                                   new ArrayVariableExtensionPanelPresenter(_currentDeviceDescription, changeArrayRangeService, changeArrayElementTypeService),
                                                                                   configVariablesViewModel);

            var remoteVariableModelRepo = new RemoteVariableModelRepository(_projectSettingsModelRepo);
            // Three groups of handler registrations are merged into one list. Each element is a
            // disposable that unregisters its handler.
            var disposeResult = RegisterVariablesPresenterHandlers(data, drawing, networkVariableExtensionPanelPresenter, remoteVariableModelRepo)
                                .Concat(RegisterVariableChangeHandlers(drawing)).Concat(RegisterSlaveDeviceChangeHandlers()).ToList();

            try
            {
                // The main window is passed as owner; cleanup runs only once Show returns or
                // throws.
                _showVariablesManager.Show(data, _variableReferenceService, configVariablesViewModel, ((IWindow) _view).Window);
            }
            finally
            {
                // Pages and handler registrations are disposed even if Show fails, so handlers
                // tied to this drawing do not outlive the dialog.
                pages.ForEach(item => item.Dispose());
                disposeResult.ForEach(item => item.Dispose());
            }
        }

        internal NCommand CreateWatchPanelCommand()
        {
            // BeginGroup puts a separator before this command on its toolbar.
            var watchCommand = new NCommand(new NCommandProperties { BeginGroup = true, TooltipText = Resources.WatchPanelTitle });
            watchCommand.Properties.ImageInfo.Image = Resources.Watch_24;
            // Each call builds a new command with its own Click subscription, so callers should
            // create it once per toolbar.
            watchCommand.Click += OnWatchPanelCommandClick;
            return watchCommand;
        }

        internal async Task SwitchSimulationMode(Form1 form)
        {
            // Any running syntax analysis is cancelled and replaced by an empty task before the
            // mode changes.
            await CancelCompilationTask();

            // The disposable returned by StartToSimulateStComponents stays alive for the whole
            // mode switch and is disposed afterwards, even if the switch throws.
            using (StartToSimulateStComponents())
            {
                await MainFormState.HandleSwitchModeSimulator(form).WithAggregatedExceptions();
            }
        }

        /// <summary>
        /// Устанавливает начальное состояние для формы в режиме Симулятора.
        /// </summary>
        internal void PrepareFormForSimulatorMode()
        {
            // симулятор включился, нужно поставить активный элемент на контейнер Проект.
            _view.SelectElement(GetDebugSettingsViewModel());

            // Clears any message left over from editing mode.
            _view.ResetStatusMessage();

            if (_view.GetActiveView() is ISchemeView)
            {
                // The watch panel's visibility is restored from the application configuration only
                // when a scheme is the active document.
                WatchPanelVisible = ConfigApplication.Instance.WatchPanelVisible;
            }

            //состояние кнопок
            _view.DisableSimulateModeMenu();

            // The simulator toolbar may be missing; the null-conditional call then does nothing.
            _view.GetToolbarByName("toolbarSimulator")?.Show();
            // Puts the variables panel's context menu into its empty-list state for simulation.
            VariablesPanelPresenter.ChangeContextMenuToolState(EmptyVariableListContextMenuToolState.Instance);
        }

        internal void StartSimulation(IViewSimulation viewSimulation)
        {
            // A missing simulation view is treated as a call in the wrong state, not as a bad
            // argument.
            if (viewSimulation == null)
                throw new InvalidOperationException();

            // Puts the simulator into continuous run mode.
            viewSimulation.StartRuntimeModeSimulator();
        }

        internal void PauseSimulation(IViewSimulation viewSimulation)
        {
            if (viewSimulation == null)
                throw new InvalidOperationException();

            // Pauses the simulator; the step and stop commands act on the same view.
            viewSimulation.PauseSimulator();
        }

        internal async Task StopSimulation(IViewSimulation viewSimulation)
        {
            if (viewSimulation == null)
                throw new InvalidOperationException();

            // Resetting may re-run ST components, so the same simulation scope used by
            // SwitchSimulationMode is held while it runs.
            using (StartToSimulateStComponents())
            {
                await viewSimulation.ResetSimulator(_view).WithAggregatedExceptions();
            }
        }

        internal async Task RunOneSimulationStepOnly(IViewSimulation viewSimulation)
        {
            // The flag marks that a single step is in progress, and the finally block clears it
            // even when the step throws. This method does no null check on viewSimulation.
            _isExecutingSimulatorStep = true;
            try
            {
                await viewSimulation.RunSimulateStep().WithAggregatedExceptions();
            }
            finally
            {
                _isExecutingSimulatorStep = false;
            }
        }

        internal DialogResult ShowPortSettings(Device device, IWin32Window owner)
        {
            // Port settings may only be opened in the default (editing) state. In any other main
            // form state the call throws.
            if (!(_mainFormState is DefaultMainFormState))
                throw new InvalidOperationException();

            using (var form = new SettingSerialPort(device, _mainFormState))
            {
                // The using block disposes the dialog after it closes and returns the user's
                // DialogResult.
                return form.ShowDialog(owner);
            }
        }

        internal NButton GetUpdatesStatusPanel(IShowApplicationUpdatesView showApplicationUpdates, IWin32Window owner)
        {
            // Built lazily on the first call and cached. Later calls return the same button, and
            // their arguments are not used.
            if (_updatesStatusPanel == null)
            {
                _updatesStatusPanel = new NButton
                {
                    Image = Icon.FromHandle(Resources.Updater_16.GetHicon()).ToBitmap(),
                    ImageAlign = ContentAlignment.MiddleCenter,
                    Dock = DockStyle.Fill,
                    Margin = new Padding(0),
                    AutoSize = true,
                    AutoSizeMode = AutoSizeMode.GrowAndShrink,
                    ButtonProperties = { TooltipInfo = { ContentText = Resources.String667 } }
                };

                // The click handler captures showApplicationUpdates and owner from the first call
                // only.
                _updatesStatusPanel.MouseClick += (_, args) =>
                {
                    // Only a left click opens the updates window.
                    if (args.Button != MouseButtons.Left)
                        return;

                    showApplicationUpdates.Show(owner);
                };
            }

            return _updatesStatusPanel;
        }

        internal bool IsStatusPanelClickable(Control panel,
                                             Dictionary<Control, ActionCommandEx> commands)
        {
            // False when the panel is null, has no command registered, or its command cannot run
            // right now; true only when all three checks pass.
            return panel != null && commands.TryGetValue(panel, out ActionCommandEx command) && command.CanExecute();
        }

        /// <summary>
        /// Scrolls the canvas so the given node is visible. When the node belongs to a document
        /// other than the one on screen, that document is opened or activated first.
        /// </summary>
        public async Task ScrollCanvasToNode(NModel node)
        {
            if (node == null)
                throw new ArgumentNullException(nameof(node));

            // Without an active drawing view nothing is scrolled.
            if (!(_view.GetActiveView() is NDrawingView activeView))
                return;

            NDrawingDocument drawingDocument = node.Drawing;

            // A node not attached to any drawing cannot be located, so the method returns.
            if (drawingDocument == null)
                return;

            NDrawingView? mainView = drawingDocument.GetMainView();
            // When the node lives in another document, the open document panel is fetched and its
            // main view becomes the scroll target.
            if (activeView != mainView)
            {
                try
                {
                    // Problems met while opening are reported through this callback as an
                    // exclamation message box owned by the main window.
                    NUIDocument item = await GetOpenDocumentAsync(drawingDocument.UniqueId,
                                                                  message => MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, ((IWindow) _view).Window)).
                                                        WithAggregatedExceptions();

                    mainView = ((IViewPanel) item.Client).GetMainView();
                }
                catch (AggregateException e)
                {
                    // HandleMacroEditError decides the outcome: true means the error was handled
                    // and the method stops without scrolling, false means the exception is
                    // rethrown.
                    bool goOn = HandleMacroEditError(e);

                    if (!goOn)
                        throw;

                    return;
                }
            }

            // A document panel without a main view cannot be scrolled.
            if (mainView == null)
                throw new InvalidOperationException();

            try
            {
                // The wait cursor is set before the search, and the finally block always restores
                // the default cursor.
                mainView.Cursor = Cursors.WaitCursor;
                mainView.ScrollClientRectangleToNode(node.UniqueId);
            }
            catch (ElementNotFoundException)
            {
                // In a document with unsaved changes a missing element is reported to the user. In
                // an unmodified document the exception is rethrown. The message casts the document
                // to Macro to show its name.
                if (mainView.Document.IsModified)
                {
                    MessageBoxEx.Show(string.Format(Resources.ScrollingToModifiedElementFailed, node, ((Macro) mainView.Document).DocumentName), Brand.Current.AppTitle,
                                      MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, ((IWindow) _view).Window);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                mainView.Cursor = Cursors.Default;
            }
        }

        internal NUIDocument? FindAmongOpenedDocuments(Guid documentId)
        {
            // Delegates to the document collection's lookup by unique id and returns null when
            // nothing matches.
            return _view.DockManager.DocumentManager.Documents.FindAmongOpenedDocuments(documentId);
        }

        internal System.Collections.Generic.IEnumerable<IDocument> FindAmongOpenedDocuments(Func<IDocument, bool> filter)
        {
            // The query is deferred, so it reflects the documents open when it is enumerated.
            // Panels that are not IViewPanel, or have no main view, yield a null document, and
            // that null reaches the filter.
            var result = _view.DockManager.DocumentManager.Documents.Select(doc => ((doc.Client as IViewPanel)?.
                                                                                     GetMainView()
                                                                                    ?.Document)).
                               Where(filter);

            return result;
        }

        internal void CloseMacroDocument(Guid documentId)
        {
            // Takes the first open panel whose main view shows a Macro with the given unique id.
            // Other document types are skipped.
            NUIDocument? documentPanel = _view.DockManager.DocumentManager.Documents.
                                         Where(item =>
                                         {
                                             if (!(item.Client is IViewPanel panel))
                                                 return false;

                                             if (!(panel.GetMainView()?.Document is Macro macro))
                                                 return false;

                                             return macro.UniqueId.Equals(documentId);
                                         }).FirstOrDefault();

            // If no such macro is open, nothing is closed.
            if (documentPanel == null)
                return;

            // CloseActiveDocument works only on the active document, so the panel is activated
            // first.
            _view.DockManager.DocumentManager.ActiveDocument = documentPanel;
            _view.DockManager.DocumentManager.CloseActiveDocument();
        }

        internal async Task<IList<NCommand>?> GetAddOnsCommand()
        {
            IList<NCommand> result = await GetAddOnCommands(((IWindow) _view).Window).WithAggregatedExceptions();

            // Returns null instead of an empty list when there are no add-ons.
            if (result.Count == 0)
                return null;

            // Only the first add-on command starts a new group, which puts one separator in front
            // of the whole set.
            result[0].Properties.BeginGroup = true;

            return result;
        }

        public bool HasProjectProgramKeyFile()
        {
            DrawingDocument? drawingDocument = _view.GetProjectDocument();

            // With no project document there is no key file, so the answer is false instead of an
            // exception.
            if (drawingDocument is null)
                return false;

            // A null or empty key file name counts as no key file.
            return !string.IsNullOrEmpty(drawingDocument.ProtectKeyFileName);
        }

        public uint GetProgramKeyValueFromFile()
        {
            DrawingDocument? drawingDocument = _view.GetProjectDocument();

            // Unlike HasProjectProgramKeyFile, this method requires an open project and throws
            // without one.
            if (drawingDocument is null)
                throw new InvalidOperationException();

            var file = drawingDocument.ProtectKeyFileName;

            // The stored key file name is passed to the reader as it is.
            return _programKeyReader.ReadProgramKeyValue(file);
        }

        public DeviceDescription GetDeviceDescription()
        {
            return _currentDeviceDescription;
        }

        internal string? CreateKeyFile(IWin32Window owner)
        {
            var model = new KeyFileViewModel();
            // The dialog is disposed when it closes, and its result is not checked.
            using (var form = new KeyFileView(model))
                form.ShowDialog(owner);

            // Returns whatever file name the view model holds after the dialog closes; it may be
            // null.
            return model.KeyFileName;
        }

        public DialogResult ShowMessage(string text, 
                                        MessageBoxButtons buttons, 
                                        Image image, 
                                        IWin32Window? owner = null,
                                        IHyperLinkProcessor? hyperLinkProcessor = null, 
                                        string? footer = null)
        {
            // The application title is always used as the message box caption.
            string mainInstruction = Brand.Current.AppTitle;

            // With no owner given, the message box is owned by the main window.
            IWin32Window window = owner ?? _view.Window;

            return Jalmenex.MessageBox.MessageBoxEx.Show(text, mainInstruction, buttons, image, window, hyperLinkProcessor, footer);
        }

        public void ShowNotification(string title, string message, Image image)
        {
            // The message item is built with a null third argument; only the title, the text and
            // the image are supplied.
            var messageItem = new MessageItem(title, message, null);
            // The true flag is passed through to the popup service together with the image.
            _view.PopupNotifyService.ShowSystemMessage(messageItem, true, image);
        }

        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window? owner = null)
        {
            Exception error = exception;
            string title = Brand.Current.AppTitle;
            Image image = JalmenexSystemImages.Exclamation;
            // Same owner fallback as ShowMessage: the main window is used when no owner is
            // supplied.
            IWin32Window window = owner ?? _view.Window;
            MessageBoxEx.ShowBaseErrorWithDetails(error, title, null, window, image);
        }

        internal void UpdateUserProgram()
        {
            _view.SetNeedUpdateProgram();
        }

        internal void ShowProjectProperties()
        {
            // CreatePages is an iterator, so its pages are created only when the presenter
            // enumerates them.
            var presenter = new ProjectPropertiesPresenter(CreatePages());
            using var view = new ProjectPropertiesView(presenter);
            // Shown modally over the main window; the using declaration disposes the view when the
            // method ends.
            view.ShowDialog(_view.Window);
        }

        private System.Collections.Generic.IEnumerable<IProjectPropertyPage> CreatePages()
        {
            // The project information page always comes first.
            yield return _projectPropertyPageFactory.CreateProjectInformationView(this);

            // The algorithm properties page is added only when the settings repository holds an
            // AlgorithmPropertiesModel.
            if (_projectSettingsModelRepo.GetOnlyOneModel<AlgorithmPropertiesModel>() != null)
            {
                var changeService = new ChangeAlgorithmPropertiesService(_projectSettingsModelRepo);
                var generateService = new GenerateAlgorithmPropertiesViewModelService(_projectSettingsModelRepo);
                // The presenter gets a flag saying whether the current device satisfies
                // DeviceContainersVer2Specification.
                bool isSatisfied = new DeviceContainersVer2Specification().IsSatisfied(_currentDeviceDescription);
                yield return _projectPropertyPageFactory.CreateAlgorithmPropertiesView(new AlgorithmPropertiesPresenter(changeService, generateService, isSatisfied));
            }
        }

        /// <summary>
        /// Отменяет выполнение последней задачи на синтаксический анализ и проверку.
        /// </summary>
        internal Task CancelCompilationTask()
        {
            // The previous task is cancelled and replaced by a no-op that at once yields false. No
            // cancellation source is passed for it, so the launcher ends up idle.
            return _compilationTaskLauncher.CancelPreviousTaskAndRunNext(() => { return Task.FromResult(false); }, null);
        }

        /// <param name="task">Отменяет предыдущую задачу туда метод создания задачи на синтаксический анализ и проверку проекта. </param>
        internal Task<TResult> RunCompilationTask<TResult>(Func<Task<TResult>> task, CancellationTokenSource? cancellation)
        {
            // The launcher cancels whatever compilation task is running before it starts this one,
            // so at most one analysis runs at a time.
            return _compilationTaskLauncher.CancelPreviousTaskAndRunNext(task, cancellation);
        }

        public async Task RunSimulationStep(Func<Task> task, CancellationTokenSource cancellation)
        {
            // While the step runs, each ST function or function block build start is routed to the
            // ST simulator. Both registrations are merged into one disposable and removed when the
            // method ends.
            using var registrationRemover = DomainEvents.RegisterHandler<FunctionBuildingStartedEvent>(ev => _stComponentSimulator.RunStep(ev.Element, ev.Program)).
                                                         Union(DomainEvents.RegisterHandler<FunctionBlockBuildingStartedEvent>(ev => _stComponentSimulator.RunStep(ev.Element, ev.Program)));

            // Goes through the same launcher as compilation, so a simulation step also cancels a
            // pending analysis.
            await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(task, cancellation).WithAggregatedExceptions();
        }

        internal async Task RunCompilerWithCancellation(BaseCompiler compiler, CancellationToken cancellationToken)
        {
            // This source completes only through cancellation and gives WhenAny a task that ends
            // as soon as the token fires.
            var taskSource = new TaskCompletionSource<bool>();
            // Holds the programs compiled for ST functions and function blocks during this run;
            // both building-started handlers write to it.
            var programNetworkRepository = new CompiledProgramNetworkRepository();
            
            var stFunctionBuildingStartedEventHandler = new StFunctionBuildingStartedEventHandler(_stFunctionRepo, programNetworkRepository);
            var stFunctionBlockBuildingStartedEventHandler = new StFunctionBlockBuildingStartedEventHandler(_stFunctionBlockRepo, programNetworkRepository, _standardFunctionBlockRepo);

            // Registers the ST analysis handlers, memory usage updates for the status panel, and
            // the compilation-completed handler. An exceeded request limit is turned into a
            // CompilerException. Every registration is removed when the method exits.
            using var registrationRemover = StartToAnalizeStComponents(stFunctionBuildingStartedEventHandler, stFunctionBlockBuildingStartedEventHandler,
                                                                       programNetworkRepository, DomainEvents.RegisterHandler<MemorySizeUsedChangedEvent>(new MemorySizeUsedEventHandler(_statusPanelIndicatorsPresenter).Handle)
                                                                                                             .Union(DomainEvents.RegisterAsyncHandler<CompilationCompletedEvent>(HandleCompilationCompletedEvent))
                                                                                                             .Union(DomainEvents.RegisterHandler<AllowedRequestCountWasExceededEvent>(_ =>
                                                                                                              {
                                                                                                                 throw new CompilerException(Resources.Master_AllowedRequestCountWasExceeded.FromHtml(), ClassError.Error);
                                                                                                             })));

            // The compiler writes its output into this in-memory stream, and the stream is
            // discarded afterwards.
            using var stream = new MemoryStream();
            // If the token is already cancelled, Register runs the callback at once, so the wait
            // below ends immediately.
            using var registration = cancellationToken.Register(() =>
                                               {
                                                   taskSource.SetCanceled();
                                               });
            // The compiler also receives the token, so it can stop on its own as well.
            var getProgramTask = compiler.RunAsync(stream, null, cancellationToken);

            // Waits for whichever finishes first, the compiler or the cancellation signal. For
            // example, a token cancelled midway makes taskSource.Task win.
            var completedTask = await Task.Factory.WhenAny(new Task[] { getProgramTask, taskSource.Task });
            // Awaiting the winner rethrows its outcome: a cancelled taskSource surfaces as a
            // cancellation exception, and a failed compiler surfaces its exception.
            await completedTask.WithAggregatedExceptions();
        }
    }
}

/*
 * Implements the main window's side of its view interfaces. It hands out its controls, docking
 * manager, presenters and active documents, writes status-bar messages and device state, feeds the
 * property grid, restarts compilation of the user program, and closes documents and the project.
 * Event add and remove calls go through eventManager under fixed keys, and Fire on a key raises
 * that event. Status messages and port reports can arrive from other threads, so they are posted
 * back to the window's thread before any control is touched. In this file the connected device is
 * changed through SetConnectedDescription, which also redraws the device panel and raises
 * DeviceConnectedChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer;
using ProgramRelayFBD.Properties;
using IDateTimeProvider = ProgramRelayFBD.ApplicationLayer.Simulation.IDateTimeProvider;
using IInitializeElementService = ProgramRelayFBD.DomainLayer.SchemeModels.Elements.IInitializeElementService;

namespace ProgramRelayFBD.PresentationLayer
{
    partial class Form1
    {
        #region IWindow, IDockManagerContainer

        public Form Window => this;

        public NDockManager DockManager => dockManager;

        #endregion

        #region IFormView

        public event EventHandler CalibratingDevice
        {
            // Handlers are stored in eventManager under CalibratingDeviceKey rather than in a
            // delegate field, and run when that key is fired.
            add => eventManager.AddHandler(CalibratingDeviceKey, value);
            remove => eventManager.RemoveHandler(CalibratingDeviceKey, value);
        }

        /// <summary>
        /// Raised when a device answers on the port or stops answering.
        /// </summary>
        public event EventHandler DeviceConnectedChanged
        {
            add => eventManager.AddHandler(DeviceConnectedChangedKey, value);
            remove => eventManager.RemoveHandler(DeviceConnectedChangedKey, value);
        }

        public Device Device => _device;

        /// <summary>
        /// The presenter is asked on each read, so this is null while there is no presenter; it is
        /// the project's device, not the one answering on the port, which is ConnectedDescription.
        /// </summary>
        public DeviceDescription CurrentDeviceDescription => GetDeviceDescription();

        /// <summary>
        /// Set from the port poll in Report; null while no device answers.
        /// </summary>
        public DeviceDescription ConnectedDescription => _connectedDescription;

        public SerializationPresenter SerializationPresenter => _serializationPresenter;

        IInitializeElementService IFormView.InitializeElementService => _initializeElementService;

        public NCommand[] CommandsStatusPanel => _commandsStatusPanel;

        public VisibledStatusPanel StateStatusPanels => _stateStatusPanels;

        /// <summary>
        /// The panel of the simulated time, shown in the status bar while the simulation runs.
        /// </summary>
        internal ClickableStatusPanel PanelTimeSimulator => panelTimeSimulator;

        internal ClickableStatusPanel StatusPanelPort => statusPanelPort;

        internal ClickableStatusPanel StatusPanelNameDevice => statusNameDevice;

        /// <summary>
        /// The main view of the active document tab, or null while no tab is open.
        /// </summary>
        public IDocumentContainer GetActiveView()
        {
            return FormPresenter.GetMainView(dockManager.DocumentManager.ActiveDocument);
        }

        public T GetActiveView<T>() where T : class
        {
            // Null both when no tab is open and when the active view is not a T.
            return GetActiveView() as T;
        }

        /// <summary>
        /// The view of the active library tab, from which elements are dragged to the scheme.
        /// </summary>
        internal NLibraryView GetActiveLibraryView()
        {
            return libraryBrowser.ActiveBand?.View;
        }

        /// <summary>
        /// The second view of the document tab: the one beside the scheme that shows the same
        /// document, or null when the tab has none.
        /// </summary>
        internal DrawingView GetDuplicateView(NUIDocument document)
        {
            var viewPanel = document?.Client as IViewPanel;
            if (viewPanel == null)
            {
                return null;
            }
            var mainView = viewPanel.GetMainView();
            // Views are compared by reference, so the result is the first DrawingView that is not
            // the main view object.
            return viewPanel.GetAllViews().OfType<DrawingView>().FirstOrDefault(view => !ReferenceEquals(view, mainView));
        }

        public IDateTimeProvider GetSimulatorDateTimeProvider()
        {
            return _simulatorDateTimeProvider;
        }

        public NDockingToolbar GetToolbarByName(string name)
        {
            // The name must match exactly, case included; the result is null when no toolbar has
            // that name.
            return nCommandBarsManager1.Toolbars.FirstOrDefault(toolbar => string.Equals(toolbar.Name, name, StringComparison.Ordinal));
        }

        public ProgressBarColor GetStatusPanel(TypeStatusPanel panelType)
        {
            // Null for a panel type that has no entry in _statusPanels.
            return _statusPanels.TryGetValue(panelType, out var panel) ? panel : null;
        }

        /// <summary>
        /// The indicator counts from zero up to the size of the memory it shows.
        /// </summary>
        internal static void SetMaxValueProgress(NProgressBar panel, int max)
        {
            if (panel == null)
            {
                return;
            }
            panel.Properties.Minimum = 0;
            // Maximum is at least 1, so a size of 0 or a negative size gives the range 0..1 rather
            // than a zero maximum.
            panel.Properties.Maximum = Math.Max(1, max);
        }

        public void ShowStatusPanel(Control panel)
        {
            panel.Visible = true;
        }

        public void HideStatusPanel(Control panel)
        {
            panel.Visible = false;
        }

        public void SetControlTooltip(NDrawingView view, string title, string content)
        {
            // A null title or content becomes empty text.
            _controlToolTip.ToolTipTitle = title ?? string.Empty;
            _controlToolTip.SetToolTip(view, content ?? string.Empty);
        }

        public void ResetControlTooltip()
        {
            // RemoveAll clears the tooltips of every control that _controlToolTip serves, not only
            // the view set by SetControlTooltip.
            _controlToolTip.RemoveAll();
        }

        /// <summary>
        /// The tabs lose the lock image that marks the documents closed for editing.
        /// </summary>
        public void ShowAllTabsAsUnlocked()
        {
            foreach (var document in dockManager.DocumentManager.Documents)
            {
                // An index of -1 takes the image away from the tab.
                document.ImageIndex = -1;
            }
        }

        public void RefreshPropertiesPanel()
        {
            propertyGrid.Refresh();
        }

        public void DisableSimulateModeMenu()
        {
            menuModeSimulator.SetEnabled(false);
        }

        /// <summary>
        /// While switching the schemes to or from the simulation the command that switches them
        /// stays off.
        /// </summary>
        internal void SetSimulateModeEnabled(bool enabled)
        {
            if (enabled)
            {
                // The command is unfrozen in the toolbar service before it is turned on, and
                // frozen there before it is turned off.
                _updateToolbarService.UnfreezeCommandContextState(menuModeSimulator);
            }
            else
            {
                _updateToolbarService.FreezeCommandContextState(menuModeSimulator, false);
            }
            menuModeSimulator.SetEnabled(enabled);
        }

        public void ResetConnectedDescription()
        {
            // Goes through SetConnectedDescription, so the device panel is redrawn and
            // DeviceConnectedChanged fires even when no device was connected.
            SetConnectedDescription(null);
        }

        #endregion

        #region IStatusBarOwner

        public void SetExclamationMessage(string text)
        {
            SetStatusMessage(text, ProgramErrorSeverityStatus.Warning, Resources.StatusAttention_16);
        }

        public void SetExclamationMessage(string text, IReadOnlyList<INNode> nodes)
        {
            // The nodes travel with the message, so a click on the panel can lead to those
            // elements.
            SetStatusMessage(new CompilerErrorData(text, ProgramErrorSeverityStatus.Warning)
            {
                Image = Resources.StatusAttention_16,
                Nodes = nodes
            });
        }

        public void SetErrorMessage(string text)
        {
            SetStatusMessage(text, ProgramErrorSeverityStatus.Error, Resources.StatusAttention_16);
        }

        public void SetStatusMessage(string text, ProgramErrorSeverityStatus status, Image image)
        {
            var data = new CompilerErrorData(text, status);
            // Without an image, the data keeps the image that CompilerErrorData gives it by
            // default.
            if (image != null)
            {
                data.Image = image;
            }
            SetStatusMessage(data);
        }

        public void SetStatusMessage(string text)
        {
            SetStatusMessage(text, ProgramErrorSeverityStatus.Normal, null);
        }

        /// <summary>
        /// The message panel keeps the data, so that a click on it scrolls to the elements of the
        /// message.
        /// </summary>
        public void SetStatusMessage(CompilerErrorData data)
        {
            if (InvokeRequired)
            {
                // BeginInvoke posts the call without waiting, so a caller on another thread is not
                // blocked, and posted calls run in the order they were posted.
                BeginInvoke(new Action<CompilerErrorData>(SetStatusMessage), data);
                return;
            }
            // The Tag holds the whole data; Report reads it back to tell whether the current
            // message is an error with no nodes.
            statusPanelMessage.Tag = data;
            statusPanelMessage.Item.Text = data.Message ?? string.Empty;
            statusPanelMessage.Item.Image = data.Image;
            statusPanelMessage.BackColor = data.BackColor;
        }

        public void ResetStatusMessage()
        {
            // CompilerErrorData.Empty goes through the same path as any other message, so text,
            // image and colour are reset together.
            SetStatusMessage(CompilerErrorData.Empty);
        }

        #endregion

        #region IObjectPropertyView

        public void SelectElement(ISelectableElement selectableElement)
        {
            if (selectableElement == null)
            {
                // With nothing selected, the state is asked to show no object under an empty
                // title.
                _presenter.MainFormState.HandleSelectProperty(propertyGrid, string.Empty, null);
                return;
            }
            // The title is the element's runtime type name; the object shown is whatever the
            // presenter returns for the element.
            _presenter.MainFormState.HandleSelectProperty(propertyGrid, selectableElement.GetType().Name, _presenter.SelectElement(selectableElement));
        }

        /// <summary>
        /// Shows the object in the property grid under the title, unless it is already shown so.
        /// </summary>
        internal static void SelectProperty(PropertyGrid grid, string title, object property)
        {
            if (grid == null)
            {
                throw new ArgumentNullException(nameof(grid));
            }
            // The same object, by Equals, under the same title leaves the grid untouched, so a
            // repeated selection does not assign SelectedObject again.
            if (Equals(property, grid.SelectedObject) && string.Equals(title, grid.Text, StringComparison.CurrentCulture))
            {
                return;
            }
            grid.SelectedObject = property;
            grid.Text = title;
        }

        #endregion

        #region IUpdateUserProgramService

        /// <summary>
        /// The program is compiled again after a pause in editing, so that each change does not
        /// start a compilation of its own.
        /// </summary>
        public async void SetNeedUpdateProgram()
        {
            // async void: the caller does not wait for the compilation.
            await UpdateProgramAsync(UpdateProgramDelay);
        }

        /// <summary>
        /// The program is compiled again at once, as after leaving the simulation.
        /// </summary>
        internal async void SetNeedUpdateProgramImmediately()
        {
            // A delay of zero starts the compilation without the pause.
            await UpdateProgramAsync(0);
        }

        public Task CancelUpdateProgram()
        {
            return _presenter.CancelCompilationTask();
        }

        /// <summary>
        /// The compilation that ends the delay runs on the window's scheduler: it reads the open
        /// documents and its analyzer posts to the window's thread.
        /// </summary>
        private async Task UpdateProgramAsync(int delay)
        {
            // Nothing is compiled before the presenter exists, or while the window is in any state
            // other than the default one.
            if (_presenter == null || !(_presenter.MainFormState is InfrastructureLayer.Adapters.MainFormStates.DefaultMainFormState))
            {
                return;
            }
            try
            {
                // StartNew on _currentTaskScheduler yields a Task<Task> for the async
                // CompileAsync; Unwrap gives the compilation's own task, so the delay logic waits
                // for the whole compilation and not only for its start.
                await _presenter.UpdateProgramWithDelayAsync(token => Task.Factory.StartNew(() => CompileAsync(token), token,
                    TaskCreationOptions.None, _currentTaskScheduler).Unwrap(), delay).WithAggregatedExceptions();
            }
            catch (AggregateException exception)
            {
                // Handle swallows cancellations of the delay or the compilation; if any other
                // exception is in the flattened set, Handle throws a new AggregateException
                // holding it.
                exception.Flatten().Handle(item => item is OperationCanceledException);
            }
        }

        #endregion

        #region ISerializationView

        public event EventHandler ClosedAllDocuments
        {
            add => eventManager.AddHandler(ClosedAllDocumentsKey, value);
            remove => eventManager.RemoveHandler(ClosedAllDocumentsKey, value);
        }

        /// <summary>
        /// The popup messages at the corner of the window; made on first use.
        /// </summary>
        public IPopupNotifyService PopupNotifyService =>
            _popupNotifyService ??= new PopupNotifyService(this, _writeToFileService, _runUpdateService, _startProcessService);

        public IProjectState Project
        {
            get => _projectInState;
            set
            {
                // Null is refused, and every accepted set also redraws the window title.
                _projectInState = value ?? throw new ArgumentNullException(nameof(value));
                UpdateTitleForm();
            }
        }

        public FormPresenter Presenter => _presenter;

        public LibraryPresenter LibraryPresenter => _presenterLibrary;

        public T GetActiveDocument<T>() where T : class
        {
            return GetActiveView()?.Document as T;
        }

        /// <summary>
        /// The document of the project: the first of its scheme documents.
        /// </summary>
        public DrawingDocument GetProjectDocument()
        {
            // Null when there is no presenter or no scheme document.
            return _presenter?.GetSchemeDocuments().FirstOrDefault();
        }

        public IEnumerable<NUIDocument> GetAllOpenDocuments()
        {
            return dockManager.DocumentManager.Documents;
        }

        public void UpdateTitleForm()
        {
            // A project that gives no title leaves the application's title.
            Text = _projectInState.GetTitle() ?? Brand.Current.AppTitle;
        }

        /// <summary>
        /// Closes the tabs, the modified documents first, each after asking whether to save it;
        /// a refusal keeps the rest open and gives false.
        /// </summary>
        public async Task<bool> CloseAllDocuments()
        {
            var documentManager = dockManager.DocumentManager;
            // OrderBy on IsModified != true puts modified tabs (key false) first; tabs A
            // unchanged, B modified, C unchanged close as B, A, C, since OrderBy keeps equal keys
            // in order. ToList takes a snapshot, so removing tabs does not disturb the loop.
            var tabs = documentManager.Documents
                .Select(tab => new { Tab = tab, View = FormPresenter.GetMainView(tab) })
                .OrderBy(item => item.View?.Document?.IsModified != true)
                .ToList();
            foreach (var item in tabs)
            {
                // A Cancel, or a save that fails or leaves the document modified, stops here: tabs
                // already closed stay closed and the project stays open.
                if (!await CanCloseDocument(item.Tab, item.View))
                {
                    return false;
                }
                // Any running compilation is cancelled and awaited before each tab is removed,
                // because the compilation reads the open documents.
                await _presenter.CancelCompilationTask();
                // OnDocumentClosing is detached around RemoveDocument, so removing the tab here
                // does not raise it for a document that was already asked about; it is attached
                // again afterwards.
                documentManager.DocumentClosing -= OnDocumentClosing;
                documentManager.RemoveDocument(item.Tab);
                documentManager.DocumentClosing += OnDocumentClosing;
            }
            // Only an opened or created project is closed, and Project takes the state that
            // CloseProject returns.
            if (_projectInState is OpenedOrCreatedProject project)
            {
                Project = project.CloseProject();
                _presenter.CloseProject();
                _presenter.ClearSchemeDocumentCollection();
                SelectElement(null);
            }
            // Fires whether or not a project was open, but only when every tab has closed.
            eventManager.Fire(ClosedAllDocumentsKey, this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// A modified document is saved, left or kept open as the user answers.
        /// </summary>
        private async Task<bool> CanCloseDocument(NUIDocument tab, IDocumentContainer view)
        {
            var document = view?.Document;
            // No question is asked for a tab without a document, an unmodified document or one the
            // serializer cannot write; such tabs close directly.
            if (document == null || !document.IsModified || !_serializationPresenter.CanSerialize(document))
            {
                return true;
            }
            // The tab is made active first, so the user sees the document the question names.
            dockManager.DocumentManager.ActiveDocument = tab;
            var answer = MessageBoxEx.Show(string.Format(Resources.ShouldSaveDocuments, tab.Text), Brand.Current.AppTitle,
                MessageBoxButtons.YesNoCancel, JalmenexSystemImages.Information, this, null, null);
            if (answer == DialogResult.Cancel)
            {
                return false;
            }
            if (answer == DialogResult.No)
            {
                // No closes the tab without saving.
                return true;
            }
            try
            {
                await _serializationPresenter.CheckIsModifiedAndSave(false, view).WithAggregatedExceptions();
                // The save can end with the document still modified, and then the tab is kept
                // open.
                return !document.IsModified;
            }
            catch (AggregateException exception)
            {
                var baseException = exception.Flatten().GetBaseException();
                // A cancelled save shows nothing, and any other failure shows its base message; in
                // both cases the tab stays open.
                if (!(baseException is OperationCanceledException))
                {
                    MessageBoxEx.Show(baseException.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this, null, null);
                }
                return false;
            }
        }

        public void AttachToModifiedEvent(NDrawingDocument doc)
        {
            // Each attach adds one more subscription, so each needs a matching
            // DetachFromModifiedEvent.
            doc.ModifiedChanged += OnDocumentModifiedChanged;
        }

        public void DetachFromModifiedEvent(NDrawingDocument doc)
        {
            doc.ModifiedChanged -= OnDocumentModifiedChanged;
        }

        private void OnDocumentModifiedChanged(object sender, EventArgs e)
        {
            // Only senders that are IDocument have their tab title updated.
            if (sender is IDocument document)
            {
                _presenter.UpdateTitleDocument(document);
            }
        }

        #endregion

        #region IManagerHelloWindow

        public void PauseHelloWindow()
        {
            // A counter lets pauses nest: only the first pause breaks the window and only the last
            // matching resume resumes it, so Pause, Pause, Resume, Resume breaks once and resumes
            // once.
            if (_helloWindowPauses++ == 0)
            {
                _helloFormPresenter.BreakHelloWindow();
            }
        }

        public void ResumeHelloWindow()
        {
            // A resume with no pause pending is ignored, so the counter never drops below zero.
            if (_helloWindowPauses > 0 && --_helloWindowPauses == 0)
            {
                _helloFormPresenter.ResumeHelloWindow();
            }
        }

        #endregion

        #region IProgress<Tuple<int, object>>

        /// <summary>
        /// The poll of the port reports here: 1 with the Dev value of the device that answers, 0
        /// when none answers, 5 with the text of a port error (empty when there is none).
        /// </summary>
        public void Report(Tuple<int, object> value)
        {
            if (InvokeRequired)
            {
                // The poll runs off the window's thread, so the report is posted to it before any
                // control is touched.
                BeginInvoke(new Action<Tuple<int, object>>(Report), value);
                return;
            }
            // Any other code is ignored.
            switch (value.Item1)
            {
                case 1:
                    // The Dev value is the first element of an object[]; any other payload gives
                    // null.
                    var devValue = (value.Item2 as object[])?.FirstOrDefault() as string;
                    // A new description is looked up only when the answering device differs,
                    // compared without case: a connected Dev of X and a report of x keep the
                    // current one, so DeviceConnectedChanged does not fire on every poll.
                    if (_connectedDescription == null || !string.Equals(_connectedDescription.Dev, devValue, StringComparison.OrdinalIgnoreCase))
                    {
                        // Null when the presenter knows no target for the value, and the panel
                        // then shows the device as not found.
                        SetConnectedDescription(_presenter.GetDeviceTarget(devValue)?.GetDeviceDescription());
                    }
                    break;
                case 0:
                    // Fires only on the change from a connected device to none.
                    if (_connectedDescription != null)
                    {
                        SetConnectedDescription(null);
                    }
                    break;
                case 5:
                    var message = value.Item2 as string;
                    if (string.IsNullOrEmpty(message))
                    {
                        // An empty error text clears the panel only while it shows an error with
                        // no nodes, so a compiler message tied to elements stays.
                        if (statusPanelMessage.Tag is CompilerErrorData data && data.Status == ProgramErrorSeverityStatus.Error && data.Nodes.Count == 0)
                        {
                            ResetStatusMessage();
                        }
                    }
                    else
                    {
                        SetErrorMessage(message);
                    }
                    break;
            }
        }

        private void SetConnectedDescription(DeviceDescription description)
        {
            // The value is stored first, so the panel and the event handlers read the new one.
            _connectedDescription = description;
            ShowStatusNameDevice();
            eventManager.Fire(DeviceConnectedChangedKey, this, EventArgs.Empty);
        }

        private void ShowStatusNameDevice()
        {
            // Offline mode shows OFFLINE whatever device is connected.
            if (_presenter != null && _presenter.IsOfflineMode)
            {
                statusNameDevice.Text = "OFFLINE";
                statusNameDevice.Image = Resources.StatusOFF_16;
                return;
            }
            statusNameDevice.Text = _connectedDescription?.Name ?? Resources.DeviceNotFound;
            statusNameDevice.Image = _connectedDescription != null ? Resources.StatusON_16 : Resources.StatusOFF_16;
        }

        #endregion

        #region IDeviceDescriptor

        /// <summary>
        /// The device that the project is made for, or null while no project is open.
        /// </summary>
        public DeviceDescription GetDeviceDescription()
        {
            // Null while there is no presenter.
            return _presenter?.GetDeviceDescription();
        }

        #endregion
    }
}

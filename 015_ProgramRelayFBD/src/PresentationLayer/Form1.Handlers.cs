/*
 * Event handlers of the main window for its menus, toolbars, keys, docking tabs and property grid.
 * Most forward the work to _presenter or to the serialization and library presenters, and the
 * handlers that change the program then call SetNeedUpdateProgram. Device operations stop the
 * device poll with EndDiscoveringDevices before they start and restart it with
 * BeginDiscoveringDevices when they finish. Async handlers catch the AggregateException raised
 * around awaits wrapped in WithAggregatedExceptions and pass it to ShowOperationError, which stays
 * silent on cancellation. Closing the window or a modified tab first cancels the event, awaits the
 * user's choices, and then closes again itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using Microsoft.Win32;
using Nevron.Diagram;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Macros;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Details.DeviceSettings;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer
{
    partial class Form1
    {
        #region Form

        /// <summary>
        /// The window has its layout: the open-project thread may go on, the poll of the device
        /// starts, the commands of the add-ons join the plug-ins menu and the updates are checked.
        /// </summary>
        private async void OnLoadForm(object sender, EventArgs e)
        {
            // Runs before any await, so it happens while the load event itself is still being
            // handled.
            _eventInterval.Set();
            _helloFormPresenter.EndLoadForm();
            if (!_presenter.IsOfflineMode)
            {
                // The discard means loading does not wait for the poll to start; offline mode
                // skips it.
                _ = _presenter.BeginDiscoveringDevices();
            }
            // A null result adds nothing to the plug-ins menu.
            var addOnCommands = await _presenter.GetAddOnsCommand();
            if (addOnCommands != null)
            {
                _pluginsGroupCommand.Commands.AddRange(addOnCommands.ToArray());
            }
            // Checked last, after the add-on commands are in the menu.
            await _presenter.CheckUpdates(this);
        }

        /// <summary>
        /// Closing asks to save the modified documents; the simulation and the poll of the device
        /// stop first.
        /// </summary>
        private async void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Second pass, reached from the Close call below: the window is let go without asking
            // again.
            if (_closingConfirmed)
            {
                return;
            }
            // Must be set before the first await, because an async void handler returns to
            // WinForms at that await and the form reads e.Cancel at that moment.
            e.Cancel = true;
            // The window is closed again once this close has ended: under Mono a window closed
            // inside its own closing is destroyed without its closed event.
            await Task.Yield();
            try
            {
                await _presenter.MainFormState.ResetState(this);
                // The user kept a document open, so the window stays open and _closingConfirmed
                // stays false; the next close asks again.
                if (!await CloseAllDocuments())
                {
                    return;
                }
                // Autosave stops before the poll ends, and both happen only after every document
                // is closed.
                await _autosaveActivationService.StopAsync();
                await _presenter.EndDiscoveringDevices();
            }
            catch (Exception exception)
            {
                // Any failure keeps the window open and shows the innermost message.
                MessageBoxEx.Show(exception.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this, null, null);
                return;
            }
            // Set before Close so the re-entered OnFormClosing returns at once without cancelling.
            _closingConfirmed = true;
            Close();
        }

        /// <summary>
        /// The panels and the background of the values go into the settings; a restart that was
        /// asked for starts the program again.
        /// </summary>
        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            var config = ConfigApplication.Instance;
            config.IndicationPanelState = (int)_stateStatusPanels;
            config.IsDefaultGroupingLibrary = commandGroup.Checked;
            // The ID of the checked view command, or 0 when none is checked.
            config.IdCommandViewLibrary = commandView.Commands.FirstOrDefault(command => command.Checked)?.Properties.ID ?? 0;
            config.VariablesPanelVisible = _variablesPanel.Visible;
            config.IsOfflineMode = _presenter.IsOfflineMode;
            _device.CurrentConnectionNameChanged -= OnCurrentConnectionNameChanged;
            // Requested by RequestRestart; the project path passed on may be null.
            if (_applicationRestartState.IsRequested)
            {
                _restartApplicationService.Restart(_applicationRestartState.ProjectFilePath);
            }
        }

        /// <summary>
        /// The keys of the text editors of ST stay with them rather than running the shortcuts of
        /// the menu; on a scheme, Ctrl+C and Ctrl+V run Edit's Copy and Paste, and Delete, while the
        /// scheme has the focus and is edited, Edit's Delete.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (ActiveControl is TextBoxBase || GetActiveView() is InfrastructureLayer.Adapters.ST.EditorAdapter)
            {
                // Handled only when Ctrl is held and the key is C, V, X, Z, Y or A. Because it
                // tests e.Control and KeyCode, Ctrl+Shift+Z also matches, while every other key is
                // left unhandled.
                e.Handled = e.Control && (e.KeyCode == Keys.C || e.KeyCode == Keys.V || e.KeyCode == Keys.X || e.KeyCode == Keys.Z || e.KeyCode == Keys.Y || e.KeyCode == Keys.A);
            }
            else if ((e.KeyData == (Keys.Control | Keys.C) || e.KeyData == (Keys.Control | Keys.V)) && GetActiveView() is DrawingView)
            {
                (e.KeyCode == Keys.C ? menuCopy : menuPaste).Execute(null);
                // The test above compares the whole KeyData, so Ctrl+Shift+C does not copy; only
                // plain Ctrl+C or Ctrl+V does.
                e.Handled = true;
            }
            else if (e.KeyData == Keys.Delete && GetActiveView() is DrawingView { Focused: true } && _presenter.MainFormState is InfrastructureLayer.Adapters.MainFormStates.DefaultMainFormState)
            {
                menuDeleteElement.Execute(null);
                // Reached only when the scheme has the focus and the form is in its
                // DefaultMainFormState; Delete in any other state is left to the focused control.
                e.Handled = true;
            }
        }

        #endregion

        #region File

        private async void OnNewDocument(object sender, CommandContextEventArgs e)
        {
            // Null when the user picks no device, and then nothing happens.
            var deviceDescription = _presenter.SelectDevice();
            if (deviceDescription != null)
            {
                await CreateNewProjectAsync(deviceDescription);
            }
        }

        /// <summary>
        /// Closes the open documents and makes a new project for the device; false when the user
        /// kept a document open.
        /// </summary>
        internal async Task<bool> CreateNewProjectAsync(DeviceDescription deviceDescription)
        {
            // The old project goes first; if the user keeps a document, no new project is made.
            if (!await CloseAllDocuments())
            {
                return false;
            }
            try
            {
                Project = _presenter.CreateNewProject(deviceDescription);
                // Autosave is set up for the new project's context.
                _autosaveActivationService.ApplyCurrentSettings(CreateProjectContext(), GetShowingMessage());
                _panelCommandsController.ReplaceCommands(viewCommand.Commands, GetDockManagerCommands());
                SetNeedUpdateProgram();
                return true;
            }
            catch (Exception exception)
            {
                // An error gives false, the same result as when the user kept a document.
                _presenter.ShowErrorMessageWithDetails(exception);
                return false;
            }
        }

        private async void OnOpenDocument(object sender, CommandContextEventArgs e)
        {
            await OpenProjectWithDialogAsync();
        }

        /// <summary>
        /// Opens the project of the file, updating one that an older version of the program saved;
        /// the recent files and the commands of the panels follow.
        /// </summary>
        internal async Task OpenProjectFileAsync(string fileName)
        {
            Jalmenex.General.Interfaces.IDocument document;
            // The handler is registered only for the length of the open; leaving the using block
            // removes it, so older-version events raised elsewhere don't reach the processor.
            using (DomainTemplates.DomainEvents.RegisterHandler<DomainLayer.Events.ProjectWasSavedInLowerVersionOfApplicationEvent>(ev =>
                       _updateOldProjectCommandProcessor.Handle(new ApplicationLayer.ProjectSerialization.UpdateOldProjectCommand(ev.ProjectVersion))))
            {
                document = await _serializationPresenter.OpenFileProjectAsync(fileName, new DefaultErrorStreamOut(this));
            }
            // A null document leaves the panel commands and the program update untouched.
            if (document == null)
            {
                return;
            }
            _panelCommandsController.ReplaceCommands(viewCommand.Commands, GetDockManagerCommands());
            SetNeedUpdateProgram();
        }

        private async void OnSaveProject(object sender, CommandContextEventArgs e)
        {
            await SaveProjectAsync(false);
        }

        private async void OnSaveAsProject(object sender, CommandContextEventArgs e)
        {
            await SaveProjectAsync(true);
        }

        private async Task SaveProjectAsync(bool saveAs)
        {
            // Nothing to save when no project document is open.
            var projectDocument = GetProjectDocument();
            if (projectDocument == null)
            {
                return;
            }
            Focus();
            try
            {
                await _serializationPresenter.SaveProject(projectDocument, saveAs).WithAggregatedExceptions();
                // Runs only after a successful save; a failure goes to ShowOperationError and the
                // menu is left as it was.
                UpdateRecentFilesMenu();
            }
            catch (AggregateException exception)
            {
                ShowOperationError(exception);
            }
        }

        private void OnExit(object sender, CommandContextEventArgs e)
        {
            Close();
        }

        private async void OnSaveDocument(object sender, CommandContextEventArgs e)
        {
            // Saves the active tab's document alone, not the whole project.
            var document = GetActiveView()?.Document;
            if (document == null)
            {
                return;
            }
            try
            {
                await _serializationPresenter.SaveDocumentAsync(document).WithAggregatedExceptions();
            }
            catch (AggregateException exception)
            {
                ShowOperationError(exception);
            }
        }

        /// <summary>
        /// A new macro opens in a tab of its own under the first free name.
        /// </summary>
        private void OnNewMacro(object sender, CommandContextEventArgs e)
        {
            try
            {
                // The macro is made for the device of the current macro target, so its blocks
                // match that device.
                var macro = MacroFactory.Instance.CreateMacro(_presenter.GetMacroTarget().GetDeviceDescription());
                var name = _presenterLibrary.GetUniqueMacroName();
                macro.InitializeAsNew(name);
                var tab = _presenter.AddTabOfMacroDocument(macro, name, true);
                _presenter.UpdateTitleDocument(macro);
                // The new tab becomes the active document.
                dockManager.DocumentManager.ActiveDocument = tab;
            }
            catch (Exception exception)
            {
                _presenter.ShowErrorMessageWithDetails(exception);
            }
        }

        private async void OnExportToFile(object sender, CommandContextEventArgs e)
        {
            var document = GetActiveView()?.Document;
            if (document == null)
            {
                return;
            }
            try
            {
                await _serializationPresenter.ExportToFileAsync(document).WithAggregatedExceptions();
            }
            catch (AggregateException exception)
            {
                ShowOperationError(exception);
            }
        }

        /// <summary>
        /// Imports macros, functions and function blocks from a file into the project.
        /// </summary>
        private async void OnImportMacro(object sender, CommandContextEventArgs e)
        {
            // A new service and a new progress form are built for each import.
            var importService = new ImportFromFileService(
                new DetermineStorageFormat(),
                new RunMacroConverterService(this, new ShowProgressForm(this), _getAvailableFileNameService, _moveFileService),
                _importComponentToProjectService);
            await importService.Import(new OpenFileDialogPresenter(_showOpenFileDialog, this), _presenter, GetDeviceDescription());
        }

        private async void OnShowComponentManager(object sender, CommandContextEventArgs e)
        {
            try
            {
                await _presenter.ShowComponentManager().WithAggregatedExceptions();
            }
            catch (AggregateException exception)
            {
                ShowOperationError(exception);
            }
        }

        /// <summary>
        /// The elements go out of the library through the manager of the components, where the
        /// local library exports them.
        /// </summary>
        private async void OnExportElements(object sender, CommandContextEventArgs e)
        {
            try
            {
                // Same call as OnShowComponentManager; the export happens inside the manager.
                await _presenter.ShowComponentManager().WithAggregatedExceptions();
            }
            catch (AggregateException exception)
            {
                ShowOperationError(exception);
            }
        }

        private void OnPrinting(object sender, CommandContextEventArgs e)
        {
            (GetActiveView() as DrawingView)?.Print();
        }

        /// <summary>
        /// Moves the project to another device of its family.
        /// </summary>
        private async void OnChangeTargetPlatform(object sender, CommandEventArgs e)
        {
            try
            {
                // Errors, cancellation included, come back wrapped and go to ShowOperationError,
                // which ignores cancellation.
                await _presenter.ChangeTargetPlatform().WithAggregatedExceptions();
            }
            catch (AggregateException exception)
            {
                ShowOperationError(exception);
            }
        }

        private void OnCreateKeyFileClick(object sender, CommandEventArgs e)
        {
            _presenter.CreateKeyFile(this);
        }

        private void OnProjectPropertiesClick(object sender, CommandContextEventArgs e)
        {
            _presenter.ShowProjectProperties();
        }

        #endregion

        #region Edit

        private void OnUndo(object sender, CommandContextEventArgs e)
        {
            // A null document, when no view is active, is passed on as it is.
            _presenter.DoUndo(GetActiveView()?.Document);
            SetNeedUpdateProgram();
        }

        private void OnRedo(object sender, CommandContextEventArgs e)
        {
            _presenter.DoRedo(GetActiveView()?.Document);
            SetNeedUpdateProgram();
        }

        private void OnCopy(object sender, CommandContextEventArgs e)
        {
            (GetActiveView() as DrawingView)?.Copy();
        }

        private void OnPaste(object sender, CommandContextEventArgs e)
        {
            (GetActiveView() as DrawingView)?.Paste();
        }

        private void OnDeleteElement(object sender, CommandContextEventArgs e)
        {
            // Deletion works only on a scheme view.
            if (!(GetActiveView() is DrawingView view))
            {
                return;
            }
            // The block and the lines that go with it are one step of the history.
            var history = view.Document.GetServiceOfType(typeof(HistoryManager)) as HistoryManager;
            // With no history manager, the deletion runs without grouping.
            history?.StartTransaction(new Jalmenex.ExternalInterfaces.History.GroupAction("Delete element", view.Document));
            try
            {
                _presenter.RemoveSelectedElementsFromView(view);
                SetNeedUpdateProgram();
            }
            catch (InvalidOperationException exception)
            {
                // Only InvalidOperationException is shown; other exceptions leave the handler.
                _presenter.ShowErrorMessageWithDetails(exception);
            }
            finally
            {
                // Committed in finally, so the transaction is closed even after an error.
                history?.Commit();
            }
        }

        private void OnReNumberElements(object sender, CommandContextEventArgs e)
        {
            (GetActiveView() as DrawingView)?.RenumberElements();
            SetNeedUpdateProgram();
        }

        /// <summary>
        /// The editors of the macros that the context menu of the scheme names.
        /// </summary>
        internal async void OnEditMacro(IEnumerable<ElementMacro> macroes)
        {
            // Only a scheme's context menu can ask, so nothing opens from other views.
            if (!(GetActiveView() is DrawingView))
            {
                return;
            }
            // Each editor is awaited before the next macro, and an error ends only that macro's
            // turn.
            foreach (var macro in macroes)
            {
                try
                {
                    await _presenter.ShowDocumentEditor(macro.UniqueIdMacro, message =>
                        MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Error, this, null, null)).WithAggregatedExceptions();
                }
                catch (KeyNotFoundException)
                {
                    // An unknown macro ID gets its own message, and the loop goes on with the next
                    // macro.
                    MessageBoxEx.Show(Resources.String43, Resources.String44, MessageBoxButtons.OK, JalmenexSystemImages.Error, this, null, null);
                }
                catch (AggregateException exception)
                {
                    ShowOperationError(exception);
                }
            }
        }

        /// <summary>
        /// These create handlers add one element of their kind to the active scheme; when the
        /// active view is not a scheme, they do nothing.
        /// </summary>
        private void OnCreateText(object sender, CommandEventArgs e) => (GetActiveView() as DrawingView)?.CreateText();

        private void OnCreateVariableOut(object sender, CommandEventArgs e) => (GetActiveView() as DrawingView)?.CreateVariableOut();

        private void OnCreateVariableIn(object sender, CommandEventArgs e) => (GetActiveView() as DrawingView)?.CreateVariableIn();

        private void OnCreateConstant(object sender, CommandEventArgs e) => (GetActiveView() as DrawingView)?.CreateConstant();

        private void OnCreateFeedBack(object sender, CommandEventArgs e) => (GetActiveView() as DrawingView)?.CreateFeedBack();

        private void OnCreateNetWriting(object sender, CommandEventArgs e) => (GetActiveView() as DrawingView)?.CreateNetWriting();

        private void OnCreateNetReading(object sender, CommandEventArgs e) => (GetActiveView() as DrawingView)?.CreateNetReading();

        private void OnCreateWriteToFB(object sender, CommandEventArgs e) => (GetActiveView() as DrawingView)?.CreateWriteToFB();

        private void OnCreateReadFromFb(object sender, CommandEventArgs e) => (GetActiveView() as DrawingView)?.CreateReadFromFb();

        private void OnCreateToBit(object sender, CommandEventArgs e) => (GetActiveView() as DrawingView)?.CreateToBit();

        private void OnCreateToInt(object sender, CommandEventArgs e) => (GetActiveView() as DrawingView)?.CreateToInt();

        private void OnCreateToFloat(object sender, CommandEventArgs e) => (GetActiveView() as DrawingView)?.CreateToFloat();

        /// <summary>
        /// The scheme shows the order in which the blocks of the checked group run, or hides the
        /// order it shows.
        /// </summary>
        private void OnShowOrderExecution(object sender, CommandContextEventArgs e)
        {
            if ((GetActiveView() as DrawingView)?.Document is DrawingDocument document)
            {
                // Whether the execution-order layer exists decides the toggle: no layer means
                // show, an existing layer means hide.
                var layer = DrawingDocument.GetLayerOrderExecution(document);
                if (layer == null)
                    _showOrderExecutionService.Show(document, commandOrderExecution);
                else
                    _showOrderExecutionService.Hide(document, layer, this, _presenter);
            }
        }

        /// <summary>
        /// The group chosen is checked; a shown order follows it.
        /// </summary>
        private void OnSelectOrderExecution(object sender, CommandEventArgs e)
        {
            // Works like a radio group: only the clicked command stays checked.
            foreach (var command in commandOrderExecution.Commands)
            {
                command.Checked = command == e.Command;
            }
            // The order is drawn again only if it is already shown, so choosing a group never
            // turns the display on.
            if ((GetActiveView() as DrawingView)?.Document is DrawingDocument document && DrawingDocument.GetLayerOrderExecution(document) != null)
            {
                _showOrderExecutionService.Show(document, commandOrderExecution);
            }
        }

        #endregion

        #region Device

        private async void OnSettingPort(object sender, CommandContextEventArgs e)
        {
            await ShowPortSettings();
        }

        /// <summary>
        /// The poll of the device stops while the port is set and starts again after.
        /// </summary>
        private async Task ShowPortSettings()
        {
            // The poll stops before the dialog opens, so the port is not in use while it is
            // changed.
            await _presenter.EndDiscoveringDevices();
            try
            {
                // Communication is turned back on only after OK and outside offline mode.
                if (_presenter.ShowPortSettings(_device, this) == DialogResult.OK && !_presenter.IsOfflineMode)
                {
                    TurnOnCommunication();
                }
            }
            catch (Exception exception)
            {
                MessageBoxEx.Show(exception.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this, null, null);
            }
            // Reached whether the dialog was confirmed or cancelled, or the error message was
            // shown.
            await _presenter.BeginDiscoveringDevices();
        }

        /// <summary>
        /// Writes the program to the device; the command stays off while it writes.
        /// </summary>
        private async void OnProgramming(object sender, CommandContextEventArgs e)
        {
            // A disabled context means a write is already in progress, so a second click returns
            // at once.
            if (!e.Context.GetEnabled())
            {
                return;
            }
            // Frozen so the toolbar's state updates cannot enable the command while the write
            // runs.
            _updateToolbarService.FreezeCommandContextState(e.Context, false);
            e.Context.SetEnabled(false);
            try
            {
                await _presenter.WriteProgram(new DefaultErrorStreamOut(this));
            }
            catch (NotSupportedException exception)
            {
                // Only NotSupportedException is shown here; the finally block restores the command
                // in every case.
                MessageBoxEx.Show(exception.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this, null, null);
            }
            finally
            {
                _updateToolbarService.UnfreezeCommandContextState(e.Context);
                e.Context.SetEnabled(true);
            }
        }

        private async void OnInformationDevice(object sender, CommandContextEventArgs e)
        {
            try
            {
                await _presenter.ShowDeviceInformation(_connectedDescription, _device, presenter =>
                {
                    // The presenter calls this back to show the window; using disposes it after
                    // the modal dialog closes.
                    using (var view = new Information(presenter))
                    {
                        view.ShowDialog(this);
                    }
                });
            }
            catch (Exception exception)
            {
                _presenter.ShowErrorMessageWithDetails(exception);
            }
        }

        private void OnReadWriteTime(object sender, CommandContextEventArgs e)
        {
            using (var form = new DateTimeForm(this))
            {
                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// Writes the firmware to the device that answers, or to a device chosen by hand when none
        /// answers or the user asks for another; the poll stops meanwhile.
        /// </summary>
        private async void OnWriteFirmware(object sender, CommandContextEventArgs e)
        {
            // Returns when the command is disabled.
            if (!e.Context.GetEnabled())
            {
                return;
            }
            try
            {
                await _presenter.EndDiscoveringDevices();
                // True shows the success message; false, after Cancel, shows nothing.
                if (await WriteFirmware())
                {
                    MessageBoxEx.Show(Resources.String461, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Information, this, null, null);
                }
            }
            catch (Exception exception)
            {
                MessageBoxEx.Show(exception.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this, null, null);
            }
            finally
            {
                // The poll resumes after success, cancel or error alike.
                await _presenter.BeginDiscoveringDevices();
            }
        }

        private async Task<bool> WriteFirmware()
        {
            // Read once, so the dialog and the writes below all use the same description even if
            // the field changes during the awaits.
            var connectedDescription = _connectedDescription;
            if (connectedDescription == null)
            {
                // No device answers, so the firmware goes to a device chosen by hand with no
                // description.
                return await _presenter.WriteFirmwareToDeadDevice(_device, null);
            }
            var answer = MessageBoxEx.Show(string.Format(Resources.String149, connectedDescription.Name, Resources.String176), Brand.Current.AppTitle,
                MessageBoxButtons.YesNoCancel, JalmenexSystemImages.Information, this, null, null);
            // Yes writes to the device that answers, No writes by hand while passing that device's
            // description, and Cancel writes nothing.
            switch (answer)
            {
                case DialogResult.Cancel:
                    return false;
                case DialogResult.No:
                    return await _presenter.WriteFirmwareToDeadDevice(_device, connectedDescription);
                default:
                    return await _presenter.WriteFirmwareToConnectedDeviceAsync(_device, connectedDescription);
            }
        }

        /// <summary>
        /// The presenter calibrates the device that answers.
        /// </summary>
        private void OnCalibratingDevice(object sender, CommandContextEventArgs e)
        {
            // Raised through the event manager, not called directly.
            eventManager.Fire(CalibratingDeviceKey, this, EventArgs.Empty);
        }

        private void OnTableVariables(object sender, CommandContextEventArgs e)
        {
            // The active scheme comes first; if there is none, the project document is used, and
            // with neither nothing is shown.
            var drawing = GetActiveDocument<DrawingDocument>() ?? GetProjectDocument();
            if (drawing != null)
            {
                _presenter.ShowVariablesTable(drawing, null);
            }
        }

        /// <summary>
        /// The settings of the device of the project; the poll of the device stops meanwhile.
        /// </summary>
        private async void OnDeviceSettingsClick(object sender, CommandEventArgs e)
        {
            await _presenter.EndDiscoveringDevices();
            // Holds the message of a caught exception until the dialog is finished.
            string errorMessage = null;
            try
            {
                new ShowDeviceSettingsCommand(this).Execute();
                propertyGrid.Refresh();
                SetNeedUpdateProgram();
            }
            catch (IOException exception)
            {
                // IO and argument errors show their innermost message; a TypeLoadException shows
                // its own.
                errorMessage = exception.GetBaseException().Message;
            }
            catch (ArgumentException exception)
            {
                errorMessage = exception.GetBaseException().Message;
            }
            catch (TypeLoadException exception)
            {
                errorMessage = exception.Message;
            }
            if (!string.IsNullOrEmpty(errorMessage))
            {
                MessageBoxEx.Show(errorMessage, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Error, this, null, null);
            }
            // Reached after success or after one of the three caught errors.
            await _presenter.BeginDiscoveringDevices();
        }

        private void OnOfflineModeClick(object sender, CommandEventArgs e)
        {
            OnlineOfflineModeCore();
        }

        private void OnOfflineModeQueryUIState(object sender, QueryCommandUIStateEventArgs e)
        {
            // Null before the presenter is set, and then the checked state is left unchanged.
            if (_presenter != null)
            {
                e.Command.Checked = _presenter.IsOfflineMode;
            }
        }

        /// <summary>
        /// In the offline mode the port is left alone; back online the device is polled again.
        /// </summary>
        private async void OnlineOfflineModeCore()
        {
            // Toggled first, and the branches below act on the new value.
            _presenter.IsOfflineMode = !_presenter.IsOfflineMode;
            if (_presenter.IsOfflineMode)
            {
                await _presenter.EndDiscoveringDevices();
                // Clearing the description makes the firmware and information commands treat the
                // device as absent.
                SetConnectedDescription(null);
            }
            else
            {
                TurnOnCommunication();
            }
            ShowStatusNameDevice();
        }

        private async void TurnOnCommunication()
        {
            // The status shows the device name before the poll starts again.
            ShowStatusNameDevice();
            await _presenter.BeginDiscoveringDevices();
        }

        /// <summary>
        /// Switches the active scheme to the debugging on the device or back.
        /// </summary>
        private async void OnSwitchOnlineDebugging(object sender, CommandEventArgs e)
        {
            if (!(GetActiveView() is IOnlineDebuggingSchemeView schemeView))
            {
                return;
            }
            try
            {
                // The current form state decides the direction: already debugging means switch
                // off, otherwise switch on with _device.
                if (_presenter.MainFormState is InfrastructureLayer.Adapters.MainFormStates.OnlineDebuggingMainFormState)
                {
                    _presenter.DisableOnlineDebugMode(schemeView);
                }
                else
                {
                    await _presenter.EnableOnlineDebugMode(schemeView, _device).WithAggregatedExceptions();
                }
            }
            catch (AggregateException exception)
            {
                ShowOperationError(exception);
            }
        }

        #endregion

        #region Simulator

        private void OnModeSimulator(object sender, CommandContextEventArgs e)
        {
            OnBeforeConfirmCommand(sender, e);
        }

        private void OnStartSimulator(object sender, CommandContextEventArgs e)
        {
            // A view that is not an IViewSimulation is passed as null.
            _presenter.StartSimulation(GetActiveView() as IViewSimulation);
        }

        private void OnPauseSimulator(object sender, CommandContextEventArgs e)
        {
            _presenter.PauseSimulation(GetActiveView() as IViewSimulation);
        }

        private async void OnStepSimulator(object sender, CommandContextEventArgs e)
        {
            if (!(GetActiveView() is IViewSimulation view))
            {
                return;
            }
            try
            {
                await _presenter.RunOneSimulationStepOnly(view).WithAggregatedExceptions();
                // The status bar shows the time only after the step has finished.
                UpdatePanelTimeSimulator(view.CurrentTime);
            }
            catch (AggregateException exception)
            {
                ShowOperationError(exception);
            }
        }

        private async void OnStopSimulator(object sender, CommandContextEventArgs e)
        {
            if (!(GetActiveView() is IViewSimulation view))
            {
                return;
            }
            try
            {
                await _presenter.StopSimulation(view).WithAggregatedExceptions();
                // The time is read from the view after the stop completes.
                UpdatePanelTimeSimulator(view.CurrentTime);
            }
            catch (AggregateException exception)
            {
                ShowOperationError(exception);
            }
        }

        /// <summary>
        /// Shows the simulated time in the status bar.
        /// </summary>
        internal void UpdatePanelTimeSimulator(TimeSpan currentTime)
        {
            // Uses the invariant culture with five parts of the time span. For example, 1 day, 2
            // h, 3 min and 4.005 s gives the arguments 1, 2, 3, 4, 5.
            panelTimeSimulator.Text = string.Format(CultureInfo.InvariantCulture, Resources.String202,
                currentTime.Days, currentTime.Hours, currentTime.Minutes, currentTime.Seconds, currentTime.Milliseconds);
        }

        /// <summary>
        /// The period of the timer of the simulation, in milliseconds.
        /// </summary>
        private void OnClickPeriodCycle(object sender, CommandEventArgs e)
        {
            // The text is parsed with the invariant culture; "250" sets 250 ms, while "abc", "0"
            // or "-5" change nothing.
            if (GetActiveView() is IViewSimulation view && int.TryParse(comboPeriod.ControlText, NumberStyles.Integer, CultureInfo.InvariantCulture, out var interval) && interval > 0)
            {
                view.ChangeSimulationTimerInterval(interval);
            }
        }

        /// <summary>
        /// The time of the cycle of the simulated program, in the units chosen beside it.
        /// </summary>
        private void OnClickCycleMs(object sender, CommandEventArgs e)
        {
            var combo = (NComboBoxCommand)e.Command;
            if (GetActiveView() is IViewSimulation view && uint.TryParse(combo.ControlText, NumberStyles.Integer, CultureInfo.InvariantCulture, out var cycle))
            {
                // The value is capped before the scale is applied. With a maximum of 60 and a
                // scale whose numeric value is 1000, the text "90" gives min(90, 60) * 1000 =
                // 60000.
                view.ValueCycleMs = Math.Min(cycle, view.MaxTimeCycleWithScale) * (uint)view.ScaleTimeCycle;
            }
        }

        private void OnClickCycleEd(object sender, CommandEventArgs e)
        {
            // Acts only when a different scale is really chosen.
            if (GetActiveView() is IViewSimulation view && comboCycleEd.HostedComboBox.SelectedItem is ScaleTimeCycle scale && scale != view.ScaleTimeCycle)
            {
                view.ScaleTimeCycle = scale;
                // Clicks the cycle box so its text is read again under the new scale.
                comboCycleMs.PerformClick();
            }
        }

        /// <summary>
        /// The tool bar of the simulator shows the period of the timer of the view, its cycle and
        /// the units of the cycle.
        /// </summary>
        internal void ShowSimulationToolbar(IViewSimulation view)
        {
            // Filled once with every ScaleTimeCycle value; later calls keep those items.
            if (comboCycleEd.Items.Count == 0)
            {
                comboCycleEd.Items.AddRange(Enum.GetValues(typeof(ScaleTimeCycle)).Cast<object>().ToArray());
            }
            comboPeriod.ControlText = view.SimulationTimerInterval.ToString(CultureInfo.InvariantCulture);
            // Reuses the cycle-change handler to show the view's scaled cycle.
            OnPresenterOnSimulatorTimeCycleChanged(this, view.ValueCycleMsWithScale);
            comboCycleEd.HostedComboBox.SelectedItem = view.ScaleTimeCycle;
        }

        #endregion

        #region Library

        /// <summary>
        /// The library keeps its elements sorted by name or in their own order.
        /// </summary>
        private void OnSortingLibrary(object sender, CommandEventArgs e)
        {
            // The new checked state is applied to every library group band; other band types are
            // left as they are.
            commandSort.Checked = !commandSort.Checked;
            foreach (var band in libraryBrowser.Bands.OfType<Nevron.Diagram.WinForm.NLibraryGroup>())
            {
                band.View.IsSorted = commandSort.Checked;
            }
        }

        /// <summary>
        /// The library shows its elements in their groups or in one list.
        /// </summary>
        private void OnGroupLibrary(object sender, CommandEventArgs e)
        {
            commandGroup.Checked = !commandGroup.Checked;
            // Grouping is saved at once as well as when the window closes.
            ConfigApplication.Instance.IsDefaultGroupingLibrary = commandGroup.Checked;
            foreach (var band in libraryBrowser.Bands.OfType<Nevron.Diagram.WinForm.NLibraryGroup>())
            {
                band.View.IsGrouped = commandGroup.Checked;
            }
        }

        private void OnLibraryViewCommandClick(object sender, CommandEventArgs e)
        {
            // Only the clicked view command stays checked.
            foreach (var command in commandView.Commands)
            {
                command.Checked = command == e.Command;
            }
            // The drop-down button takes the chosen view's image.
            commandView.Properties.ImageInfo.Image = e.Command.Properties.ImageInfo.Image;
            ConfigApplication.Instance.IdCommandViewLibrary = e.Command.Properties.ID;
        }

        /// <summary>
        /// Removes the selected macro from the library of the project.
        /// </summary>
        private void OnDeleteFromLibrary(object sender, CommandEventArgs e)
        {
            var macroGroup = _presenterLibrary.GetMacroGroup();
            // Needs a macro group whose selection anchor is a master; otherwise nothing is
            // removed.
            if (macroGroup == null || !(macroGroup.View.Selection.AnchorNode is NMaster master))
            {
                return;
            }
            // The library view changes only when removal from the collection succeeded.
            if (_presenterLibrary.RemoveMacroFromCollection(master))
            {
                _presenterLibrary.RemoveMacroFromLibrary(macroGroup, master);
            }
        }

        private void OnShowPanelLibrary(object sender, CommandEventArgs e)
        {
            _presenter.OnShowPanel(e.Command, panelLibrary);
        }

        private void OnStatePanelLibrary(object sender, QueryCommandUIStateEventArgs e)
        {
            // Null-conditional, because the state can be queried while _presenter is null.
            _presenter?.OnStatePanel(e.Command, panelLibrary);
        }

        #endregion

        #region Properties

        /// <summary>
        /// A changed property changes the program; the properties of a block or a note are told
        /// of it themselves.
        /// </summary>
        private void OnPropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            propertyGrid.Refresh();
            // A selected PropertyBase handles the change itself; any other object marks the
            // program for update.
            if (propertyGrid.SelectedObject is PropertyBase property)
                property.OnPropertyChanged(this);
            else
                SetNeedUpdateProgram();
        }

        private void OnPropertySortChanged(object sender, EventArgs e)
        {
            // Alphabetical order inside categories is turned back to plain Categorized; that
            // assignment raises this event once more, but finds Categorized and stops.
            if (propertyGrid.PropertySort == PropertySort.CategorizedAlphabetical)
            {
                propertyGrid.PropertySort = PropertySort.Categorized;
            }
        }

        #endregion

        #region Settings and help

        private void OnSetupEditorProjects(object sender, CommandContextEventArgs e)
        {
            // Passes null event args, which that handler doesn't read.
            OnApplicationSettingsClick(sender, null);
        }

        /// <summary>
        /// The settings of the program; a change that needs a restart restarts it with the
        /// project.
        /// </summary>
        private void OnApplicationSettingsClick(object sender, CommandEventArgs e)
        {
            // Anything but true, including cancel, leaves the autosave settings as they were.
            if (_showApplicationSettingsWindowService.ShowDialog(this, CreateProjectContext(), GetShowingMessage()) == true)
            {
                _autosaveActivationService.ApplyCurrentSettings(CreateProjectContext(), GetShowingMessage());
            }
        }

        /// <summary>
        /// Asks for the program to start again after it closes, with its project.
        /// </summary>
        internal void RequestRestart()
        {
            // The path is null when the project is not an OpenedOrCreatedProject.
            _applicationRestartState = ApplicationRestartState.WithProject((Project as OpenedOrCreatedProject)?.FileName);
            // Close goes through OnFormClosing, so the user can still keep a document open; the
            // restart itself runs in OnFormClosed.
            Close();
        }

        private void OnPluginDialogCommand(object sender, CommandEventArgs e)
        {
            _presenter.ShowPluginManager();
        }

        private void OnAutoCheckUpdatesClick(object sender, CommandEventArgs e)
        {
            // Stores the opposite of the current state as "True" or "False".
            Registry.SetValue(NativeMethods.KeyUserData, "IsUpdates", (!IsAutoCheckUpdates()).ToString());
        }

        private void OnQueryStateAutoUpdates(object sender, QueryCommandUIStateEventArgs e)
        {
            e.Command.Checked = IsAutoCheckUpdates();
        }

        private static bool IsAutoCheckUpdates()
        {
            // A missing key, a non-string value or unparsable text all count as enabled. Only text
            // that parses to false, such as "False", turns the check off.
            return !bool.TryParse(Registry.GetValue(NativeMethods.KeyUserData, "IsUpdates", bool.TrueString) as string, out var value) || value;
        }

        private void OnHelp(object sender, CommandEventArgs e)
        {
            Help.ShowHelp(this, _helpProvider.HelpNamespace);
        }

        private void OnAbout(object sender, CommandContextEventArgs e)
        {
            using (var about = new About())
            {
                about.ShowDialog(this);
            }
        }

        private async void OnInfoOfNewVersion(object sender, CommandContextEventArgs e)
        {
            await _presenter.TryLoadInformationMessage(this);
        }

        #endregion

        #region Documents

        private void OnActiveDocumentChanged(object sender, DocumentEventArgs e)
        {
            // Only tabs whose client is an IViewPanel update the presenter and the selection.
            if (e.Document?.Client is IViewPanel panel)
            {
                _presenter.OnActiveDocumentChanged(panel, _presenterLibrary);
                if (panel.GetMainView() is ISelectableElement selectable)
                {
                    SelectElement(selectable);
                }
            }
        }

        /// <summary>
        /// A tab closes only when its simulation is off and its changes are saved or left.
        /// </summary>
        private async void OnDocumentClosing(object sender, DocumentCancelEventArgs e)
        {
            var view = FormPresenter.GetMainView(e.Document);
            // A running simulation blocks the close until it is stopped.
            if (view is IDrawingView drawingView && drawingView.IsEnabledSimulator)
            {
                e.Cancel = true;
                MessageBoxEx.Show(Resources.ShouldDisableSimulatorBeforeCloseTab, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this, null, null);
                return;
            }
            // Closing the project's tab closes the whole project through CloseAllDocuments, not
            // that tab alone.
            if (view?.Document != null && ProjectDocumentTypeSpecification.Instance.IsSatisfied(view.Document.GetType()))
            {
                e.Cancel = true;
                await CloseAllDocuments();
                return;
            }
            // Only modified documents that can be serialized ask; other tabs close without a
            // prompt.
            if (view?.Document?.IsModified == true && _serializationPresenter.CanSerialize(view.Document))
            {
                // Cancelled before the await for the same reason as in OnFormClosing.
                e.Cancel = true;
                if (await CanCloseDocument(e.Document, view))
                {
                    // Unsubscribed so that RemoveDocument does not run this handler again, and
                    // subscribed again straight after.
                    dockManager.DocumentManager.DocumentClosing -= OnDocumentClosing;
                    dockManager.DocumentManager.RemoveDocument(e.Document);
                    dockManager.DocumentManager.DocumentClosing += OnDocumentClosing;
                }
            }
        }

        private void OnDocumentClosed(object sender, DocumentEventArgs e)
        {
            var document = FormPresenter.GetMainView(e.Document)?.Document;
            if (document != null)
            {
                _presenter.OnDocumentClosed(document);
            }
            // Every closed tab is disposed, whether or not it had a document.
            e.Document.Dispose();
        }

        #endregion

        private void ShowOperationError(AggregateException exception)
        {
            // Flattened so that nested aggregates yield their innermost cause; a cancellation
            // shows nothing.
            var baseException = exception.Flatten().GetBaseException();
            if (baseException is OperationCanceledException)
            {
                return;
            }
            MessageBoxEx.Show(baseException.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this, null, null);
        }
    }
}

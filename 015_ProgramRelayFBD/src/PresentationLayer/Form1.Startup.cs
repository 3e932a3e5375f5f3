/*
 * Sets up the main window at startup and handles the events that keep it in step with the
 * presenter, the device and the settings. GetSelectedCulture reads the interface language from the
 * registry. CreateOpenProjectCommandProcessor builds the chain of processors that opens a project.
 * LoadConfigPanels reads the saved indicator flags into _stateStatusPanels, which
 * InitializeStatusPanels then uses to build the status bar, so the saved visibility only takes
 * effect when the loading runs first. InitializeStatusPanels also fills _statusPanels and
 * _clickableStatusPanels, which the click and mouse-move handlers later look up. Handlers that can
 * be raised off the window's thread first re-post themselves to it with Invoke or BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;
using Microsoft.Win32;
using Nevron.Diagram;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.ProjectSerialization;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.DeviceTargets;
using ProgramRelayFBD.DomainLayer.Entities.Commands;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.Serialization;
using ProgramRelayFBD.Managers;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer
{
    partial class Form1
    {
        /// <summary>
        /// The pause in editing, in milliseconds, after which the program is compiled again.
        /// </summary>
        private const int UpdateProgramDelay = 1000;

        /// <summary>
        /// The tooltip of the elements of the scheme under the mouse.
        /// </summary>
        private readonly ToolTip _controlToolTip = new ToolTip();

        /// <summary>
        /// The language chosen for the program, kept in the user's registry key; without a choice
        /// the language of the system.
        /// </summary>
        private static CultureInfo GetSelectedCulture()
        {
            // Only an unknown culture name is caught here, so a stored name that the runtime does
            // not recognise falls through to the system language.
            try
            {
                // The pattern rejects a missing value (the null default) and a value of another
                // registry type, such as a number; an empty string is also skipped.
                if (Registry.GetValue(NativeMethods.KeyUserData, "language", null) is string cultureName && !string.IsNullOrEmpty(cultureName))
                {
                    return CultureInfo.GetCultureInfo(cultureName);
                }
            }
            catch (CultureNotFoundException)
            {
            }
            // The fallback for no stored value, an empty value or an unknown culture.
            return CultureInfo.CurrentUICulture;
        }

        /// <summary>
        /// The chain that opens a project: the open documents close first, the project is read,
        /// then autosave starts for it.
        /// </summary>
        private IOpenProjectCommandProcessor<OpenProjectCommand> CreateOpenProjectCommandProcessor(
            DrawingDocumentRepository drawingDocumentRepo,
            IProjectSettingsModelRepository projectSettingsModelRepo,
            IDeviceTargetRepository deviceTargetRepo,
            IObsoleteDeviceTargetRepository obsoleteDeviceTargetRepository,
            FunctionRepository stFunctionRepo,
            FunctionBlockTemplateRepository stFunctionBlockRepo,
            FunctionMetaDataRepository stFunctionMetaDataRepo,
            FunctionBlockMetaDataRepository stFunctionBlockMetaDataRepo,
            IInitializeStElementService initializeStElementService,
            ISystemFunctionSourceLoader standardFunctionSourceLoader,
            ISystemFunctionBlockSourceLoader standardFunctionBlockSourceLoader,
            ICopyFileService copyFileService)
        {
            // The innermost step reads the JSON project and restores the device target, the
            // metadata of the ST functions and function blocks, and the mapping parameters.
            var openJsonFormat = new OpenJsonFormatProjectProcessor(
                this,
                drawingDocumentRepo,
                _device,
                _presenterLibrary,
                _initializeElementService,
                new DeployMainDeviceTargetService(deviceTargetRepo, obsoleteDeviceTargetRepository),
                new FunctionMetaDataInitializedEventrHandler(stFunctionMetaDataRepo),
                new FunctionBlockMetaDataInitializedEventHandler(stFunctionBlockMetaDataRepo),
                new RestoreMappingParametersService(_mappingParameterRepo),
                _stContextProcessorProxy,
                initializeStElementService);
            // Deserialization wraps the JSON reader; the command passed here receives the loaders
            // of the standard function and function block sources and is run after the project is
            // read.
            var deserializeProject = new DeserializeProjectCommandProcessor(
                openJsonFormat,
                drawingDocumentRepo,
                this,
                stFunctionRepo,
                stFunctionBlockRepo,
                projectSettingsModelRepo,
                new InitializeProgramAfterDeserializationCommand(_stContextProcessorProxy, stFunctionRepo, stFunctionBlockRepo,
                    standardFunctionBlockSourceLoader, standardFunctionSourceLoader),
                _descriptionItemSerializer);
            // CreateProjectContext and GetShowingMessage go in as delegates rather than values, so
            // autosave gets a fresh project context and the presenter at the moment it needs them,
            // not at construction.
            return new AutosaveOnProjectOpenedCommandProcessor(
                new CloseAllDocumentsProcessor(this, deserializeProject),
                _autosaveActivationService,
                CreateProjectContext,
                GetShowingMessage);
        }

        /// <summary>
        /// What autosave knows of the project: its file and its snapshot.
        /// </summary>
        private IProjectContext CreateProjectContext()
        {
            // A new context is built on every call, combining the current project info and
            // snapshot providers.
            return new ProjectContext(_projectInfoProvider, _projectSnapshotProviderService);
        }

        /// <summary>
        /// The presenter serves as the sink for the messages that autosave shows.
        /// </summary>
        private IShowingMessage GetShowingMessage()
        {
            return _presenter;
        }

        private IModuleVisualization GetModuleVisualization()
        {
            // Null when there is no presenter yet or it has no visualization module.
            return _presenter?.VisualizationModule;
        }

        /// <summary>
        /// Restores the panels as the settings keep them: the indicators of the status bar, the
        /// view and grouping of the library.
        /// </summary>
        private void LoadConfigPanels()
        {
            var config = ConfigApplication.Instance;
            // The stored integer is cast back to the flags enum; InitializeStatusPanels tests each
            // panel's bit against it.
            _stateStatusPanels = (VisibledStatusPanel)config.IndicationPanelState;
            commandGroup.Checked = config.IsDefaultGroupingLibrary;
            foreach (var command in commandView.Commands)
            {
                // Only the command whose ID equals the saved one is checked; if no ID matches,
                // none is checked.
                command.Checked = command.Properties.ID == config.IdCommandViewLibrary;
            }
            // The tool bar of the simulator shows only while the schemes are simulated.
            toolbarSimulator.Hide();
        }

        /// <summary>
        /// Lays out the status bar: the message, the indicators of the device's memory, the
        /// simulated time, the device that answers and the port; the clickable ones run their
        /// commands.
        /// </summary>
        private void InitializeStatusPanels()
        {
            // The message panel goes into column 0, which takes all the width the other panels
            // leave.
            statusPanelMessage = new NRichTextLabel
            {
                Dock = DockStyle.Fill,
                AutoSize = false,
                Margin = new Padding(0),
                Height = 20
            };
            statusPanelMessage.Item.ImageAlign = ContentAlignment.MiddleLeft;
            statusPanelMessage.Item.TextAlign = ContentAlignment.MiddleLeft;
            statusPanelMessage.Item.HyperLinkClick += OnStatusPanelMessageHyperLinkClick;
            // Clicks reach the shared OnStatusPanelClick, which acts only once the panel is
            // registered in _clickableStatusPanels further down.
            statusPanelMessage.MouseClick += OnStatusPanelClick;

            // Layout is suspended while the columns and controls are rebuilt and resumed at the
            // end of the method.
            stripTableLayoutPanel.SuspendLayout();
            stripTableLayoutPanel.ColumnStyles.Clear();
            // Column 0 gets 100 percent of the free width; every further column, up to the
            // designer's ColumnCount, sizes to its content.
            stripTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            for (var i = 1; i < stripTableLayoutPanel.ColumnCount; i++)
            {
                stripTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            }
            stripTableLayoutPanel.Controls.Add(statusPanelMessage, 0, 0);

            // The order of this list is the order of the columns: the first indicator lands in
            // column 1 and the eleventh in column 11.
            var indicators = new (TypeStatusPanel Type, string Text)[]
            {
                (TypeStatusPanel.FunctionalBlock, Resources.String234),
                (TypeStatusPanel.Variable, Resources.String233),
                (TypeStatusPanel.Stack, Resources.String230),
                (TypeStatusPanel.Retain, Resources.String291),
                (TypeStatusPanel.Ram, Resources.String7),
                (TypeStatusPanel.Rom, Resources.String5),
                (TypeStatusPanel.SystemRetain, Resources.SystemRetainPanelText),
                (TypeStatusPanel.SystemRam, Resources.SystemRamPanelText),
                (TypeStatusPanel.VisualizationRam, Resources.VisualizationRamPanelText),
                (TypeStatusPanel.VisualizationRom, Resources.VisualizationRomPanelText),
                (TypeStatusPanel.VisualizationResourcesRom, Resources.VisualizationResourcesRomPanelText),
            };
            var commands = new List<NCommand>();
            var column = 1;
            foreach (var (type, text) in indicators)
            {
                // Each indicator is a coloured progress bar whose mouse moves go to
                // OnStatusPanelMouseMove.
                var panel = _presenter.CreateProgressBarColor(text, 100, OnStatusPanelMouseMove);
                // A panel is visible when its bit is set in the saved flags; for example, with the
                // Stack bit clear the Stack panel starts hidden and its menu command unchecked.
                panel.Visible = (_stateStatusPanels & StatusPanelState.GetVisibilityStatusByPanelType(type)) != 0;
                _statusPanels[type] = panel;
                stripTableLayoutPanel.Controls.Add(panel, column++, 0);

                // The command's check mark mirrors the panel's visibility, and its clicks toggle
                // that panel through OnStatusPanelCommandClick.
                var command = _presenter.CreateProgressBasColorCommand(text, panel, type);
                command.Checked = panel.Visible;
                command.Click += OnStatusPanelCommandClick;
                commands.Add(command);
            }
            // Kept in a field as well as added to the status panel menu.
            _commandsStatusPanel = commands.ToArray();
            commandStatusPanels.Commands.AddRange(_commandsStatusPanel);

            // The updates button sits in the fixed column 15, not in the next counted column, and
            // stays hidden until OnUpdatesStatusPanelShowing shows it.
            var updatesPanel = _presenter.GetUpdatesStatusPanel(_showApplicationUpdates, this);
            updatesPanel.Visible = false;
            stripTableLayoutPanel.Controls.Add(updatesPanel, 15, 0);

            // OnCurrentConnectionNameChanged refreshes this text later when the connection
            // changes.
            statusPanelPort.Text = _device.GetConnectionName();
            statusPanelPort.Image = Resources.ConnectionSerial_16;
            ShowStatusNameDevice();
            foreach (var (panel, command) in GetClickableStatusPanels())
            {
                // The map ties each clickable panel to its command; both the click handler and the
                // hand cursor rely on it.
                _clickableStatusPanels[panel] = command;
                panel.MouseClick += OnStatusPanelClick;
                panel.MouseMove += (sender, args) => OnStatusPanelMouseMove((Control)sender);
            }
            stripTableLayoutPanel.ResumeLayout(true);
        }

        /// <summary>
        /// The port panel opens the port settings, the device panel switches the offline mode,
        /// the message panel scrolls to the elements that the message is about.
        /// </summary>
        private IEnumerable<(Control, ActionCommandEx)> GetClickableStatusPanels()
        {
            // Captured by the port command, this flag disables that command while the port
            // settings are open, so a second click cannot open them again.
            var isPortSettingsOpened = false;
            yield return (statusPanelPort, new ActionCommandEx(async () =>
            {
                isPortSettingsOpened = true;
                try
                {
                    await ShowPortSettings();
                }
                finally
                {
                    // Reset in finally so the port panel is clickable again even when the settings
                    // throw.
                    isPortSettingsOpened = false;
                }
            }, () => !isPortSettingsOpened && !statusPanelPort.DisableClickable));
            // The device panel runs the switch between online and offline mode unless the panel is
            // marked as not clickable.
            yield return (statusNameDevice, new ActionCommandEx(OnlineOfflineModeCore, () => !statusNameDevice.DisableClickable));
            // The message command is available only while the message panel's Tag holds compiler
            // error data with at least one node.
            yield return (statusPanelMessage, new ActionCommandEx(ScrollCanvasToMessageNode,
                () => statusPanelMessage.Tag is CompilerErrorData data && data.Nodes.Count > 0));
        }

        private void OnStatusPanelClick(object sender, MouseEventArgs e)
        {
            // Only left clicks on registered panels run a command; clicks on any other control are
            // ignored.
            if (e.Button == MouseButtons.Left && sender is Control panel && _clickableStatusPanels.TryGetValue(panel, out var command))
            {
                command.Execute();
            }
        }

        /// <summary>
        /// The hand over the panels that a click runs a command of.
        /// </summary>
        private void OnStatusPanelMouseMove(Control panel)
        {
            // The presenter decides clickability from the map, so the cursor is a hand only over
            // panels whose command applies.
            var cursor = _presenter.IsStatusPanelClickable(panel, _clickableStatusPanels) ? Cursors.Hand : Cursors.Default;
            // The cursor is assigned only when it actually changes, not on every mouse move.
            if (panel.Cursor != cursor)
            {
                panel.Cursor = cursor;
            }
        }

        private void OnStatusPanelMessageHyperLinkClick(object sender, Nevron.UI.NHyperLinkEventArgs e)
        {
            // When the Tag is not compiler error data, null is passed on to the presenter.
            _presenter.OnStatusPanelMessageHyperLinkClick(e, statusPanelMessage.Tag as CompilerErrorData);
        }

        /// <summary>
        /// Scrolls the scheme to the first element of the message of the compiler.
        /// </summary>
        private async void ScrollCanvasToMessageNode()
        {
            // Without compiler error data in the Tag there is nothing to scroll to.
            if (!(statusPanelMessage.Tag is CompilerErrorData data))
            {
                return;
            }
            try
            {
                Cursor = Cursors.WaitCursor;
                // Only nodes that are NModel count; if none is, null goes to ScrollCanvasToNode.
                await _presenter.ScrollCanvasToNode(data.Nodes.OfType<NModel>().FirstOrDefault());
            }
            catch (Exception exception)
            {
                // The method is async void, so a failure is shown here instead of escaping as an
                // unhandled exception.
                MessageBoxEx.Show(exception.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this, null, null);
            }
            finally
            {
                // The wait cursor is cleared whether the scroll succeeds or fails.
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// A menu command of an indicator shows it always or only when the memory runs short;
        /// the choice is kept in the settings.
        /// </summary>
        private void OnStatusPanelCommandClick(object sender, CommandEventArgs e)
        {
            var command = e.Command;
            // The command's Tag must hold the panel's state; commands without it are ignored.
            if (!(command.Properties.Tag is StatusPanelState state))
            {
                return;
            }
            // The check mark is toggled first; the new value sets the panel's bit, and the flags
            // are saved to the settings as an integer.
            command.Checked = !command.Checked;
            StatusPanelState.SetVisibility(ref _stateStatusPanels, state.TypePanel, command.Checked);
            ConfigApplication.Instance.IndicationPanelState = (int)_stateStatusPanels;
            // Checking always shows the panel, while unchecking hides it only when its state
            // allows hiding.
            if (command.Checked)
            {
                ShowStatusPanel(state.Panel);
            }
            else if (state.CanHide)
            {
                HideStatusPanel(state.Panel);
            }
        }

        /// <summary>
        /// The tool bar of the functions and function blocks of the user in ST.
        /// </summary>
        private NDockingToolbar CreateUserFunctionsToolbar()
        {
            // The two contexts are registered with the command bars manager before commands are
            // created from them.
            nCommandBarsManager1.Contexts.AddRange(new[] { _createStFunctionCommandContext, _createStFunctionBlockCommandContext });
            var toolbar = new NDockingToolbar(Resources.StFunctions)
            {
                Name = "toolbarUserFunctions",
                DefaultCommandStyle = CommandStyle.Image
            };
            // Both commands show only their image on the tool bar.
            var createFunction = _createStFunctionCommandContext.CreateCommand();
            createFunction.Properties.Style = CommandStyle.Image;
            var createFunctionBlock = _createStFunctionBlockCommandContext.CreateCommand();
            createFunctionBlock.Properties.Style = CommandStyle.Image;
            toolbar.Commands.AddRange(new[] { createFunction, createFunctionBlock });
            return toolbar;
        }

        /// <summary>
        /// Wires the commands that the designer leaves without a handler: the view of the
        /// library, the check of updates, the languages, the panels of the window.
        /// </summary>
        private void InitializeMenuCommands()
        {
            foreach (var command in commandView.Commands)
            {
                command.Click += OnLibraryViewCommandClick;
            }
            // This menu command opens the updates window.
            nCommand16.Click += (_, _) => _showApplicationUpdates.Show(this);
            // Each language is marked selected when its culture equals the current one; for
            // example, with "de-DE" selected the German entry is marked. Switching goes through
            // RequestRestart.
            var languages = new[] { (menuRus, "ru-RU"), (menuGer, "de-DE") }
                .Select(item => new LanguageOption(item.Item1.Properties.Text, item.Item2, item.Item2 == _selectedCulture.Name));
            commandLanguages.Commands.AddRange(new SwitchLanguageCommandsFactory(this, _selectedCulture.Name, RequestRestart).CreateCommands(languages).ToArray());
            commandLanguages.Properties.Visible = true;
            // The View menu gets the docking panel commands in place of the designer's.
            _panelCommandsController.ReplaceCommands(viewCommand.Commands, GetDockManagerCommands());
            dockManager.DocumentManager.DocumentViewHost.ImageList = _dockManagerImageList;
            // The document manager's activation and closing events are routed to this form.
            dockManager.DocumentManager.ActiveDocumentChanged += OnActiveDocumentChanged;
            dockManager.DocumentManager.DocumentClosing += OnDocumentClosing;
            dockManager.DocumentManager.DocumentClosed += OnDocumentClosed;
            // The recent files submenu is built once here and again whenever the list changes.
            UpdateRecentFilesMenu();
        }

        /// <summary>
        /// The commands that show the panels of the window, the panels of the visualization
        /// module and the default layout again.
        /// </summary>
        private IEnumerable<NCommand> GetDockManagerCommands()
        {
            // Each panel command starts checked; QueryUIState lets the presenter update its check
            // mark to the panel's state.
            NCommand CreatePanelCommand(string text, NDockingPanel panel, bool beginGroup)
            {
                var command = new NCommand(new NCommandProperties { Text = text, BeginGroup = beginGroup }) { Checked = true };
                command.Click += (_, _) => _presenter.OnShowPanel(command, panel);
                command.QueryUIState += (_, _) => _presenter.OnStatePanel(command, panel);
                return command;
            }

            yield return CreatePanelCommand(panelLibrary.Text, panelLibrary, true);
            yield return CreatePanelCommand(panelProperty.Text, panelProperty, false);
            yield return CreatePanelCommand(Resources.Variables, _variablesPanel, false);
            // The visualization module's panel commands, when it exists, sit between the variables
            // command and the layout reset.
            var visualization = _presenter.VisualizationModule;
            if (visualization != null)
            {
                // The commands are copied to an array before being yielded.
                foreach (var command in visualization.GetCommands(dockManager).ToArray())
                {
                    yield return command;
                }
            }
            // The layout reset is always the last command.
            var resetLayoutCommand = new NCommand(new NCommandProperties { Text = Resources.ResetPanelLayot });
            resetLayoutCommand.Click += (_, _) => dockManager.ResetLayout();
            yield return resetLayoutCommand;
        }

        /// <summary>
        /// The recent projects under their menu command; a click opens the project.
        /// </summary>
        internal void UpdateRecentFilesMenu()
        {
            // The settings list is copied before the menu is rebuilt.
            var files = ConfigApplication.Instance.RecentFile.OfType<string>().ToList();
            // The commands are iterated over a copy, so removing them does not change the
            // collection being enumerated; each removed command is disposed.
            foreach (var command in menuRecentFile.Commands.ToArray())
            {
                menuRecentFile.Commands.Remove(command);
                command.Dispose();
            }
            foreach (var file in files)
            {
                var command = new NCommand(new NCommandProperties { Text = file });
                // Each command captures its own file name, because the foreach variable is new in
                // every iteration.
                command.Click += async (_, _) => await OpenProjectFileAsync(file);
                menuRecentFile.Commands.Add(command);
            }
            // With no recent files, both the submenu and the open-recent command are disabled.
            menuRecentFile.Enabled = files.Count != 0;
            menuOpenRecent.SetEnabled(files.Count != 0);
        }

        /// <summary>
        /// The library progress follows the model that the library presenter reports to.
        /// </summary>
        private void InitializeBindings()
        {
            // The initial visibility is applied before subscribing, so the bar is correct even if
            // no change is ever raised.
            progressBar1.Visible = _componentsLibraryProgress.ProgressVisibled;
            _componentsLibraryProgress.PropertyChanged += OnComponentsLibraryProgressChanged;
        }

        private void OnComponentsLibraryProgressChanged(object sender, PropertyChangedEventArgs e)
        {
            // The event can be raised from another thread; it is re-posted to the window's thread
            // without waiting.
            if (InvokeRequired)
            {
                BeginInvoke(new PropertyChangedEventHandler(OnComponentsLibraryProgressChanged), sender, e);
                return;
            }
            progressBar1.Visible = _componentsLibraryProgress.ProgressVisibled;
            progressBar1.Properties.Maximum = _componentsLibraryProgress.MaxValue;
            // The value is clamped to the maximum; for example, a value of 120 with a maximum of
            // 100 shows 100.
            progressBar1.Properties.Value = Math.Min(_componentsLibraryProgress.Value, _componentsLibraryProgress.MaxValue);
            progressBar1.Properties.Text = _componentsLibraryProgress.Text;
            progressBar1.Properties.Style = _componentsLibraryProgress.IsMarqueStyle ? Nevron.UI.WinForm.Controls.ProgressBarStyle.Marquee : Nevron.UI.WinForm.Controls.ProgressBarStyle.Continuous;
        }

        /// <summary>
        /// The state of the commands follows the active document and the state of the window
        /// whenever the program idles.
        /// </summary>
        private void UpdateCommands(CommandCollection commands)
        {
            // Called on idle, possibly before the presenter exists or after the form is disposed;
            // in either case nothing is updated.
            if (_presenter == null || IsDisposed)
            {
                return;
            }
            _updateToolbarService.UpdateCommandContextEnabledStates(GetCommandStatus());
            // Most of the commands below need an open project.
            var hasProject = GetProjectDocument() != null;
            _updateToolbarService.UpdateCommandEnabledStates(new[]
            {
                (changeTargetCommand, hasProject && _presenter.MainFormState is InfrastructureLayer.Adapters.MainFormStates.DefaultMainFormState),
                (createKeyFileCommand, hasProject),
                (commandDeviceSettings, hasProject),
                (deviceSettingsToolbarCommand, hasProject),
                (onlineDebuggingCommand, hasProject && _connectedDescription != null),
            });
        }

        private void OnDisposePresenters()
        {
            // Releases what the startup created, including the handle that
            // OpenOpenProjectFileDialog waits on.
            Program.CommandsManager.UpdateCommands();
            _stContextRegistration.Dispose();
            _presenterLibrary.Dispose();
            _panelCommandsController.Dispose();
            _watchPanelCommand.Dispose();
            _controlToolTip.Dispose();
            eventManager.Dispose();
            _eventInterval.Close();
        }

        /// <summary>
        /// Waits on its own thread until the window has loaded, then offers on the window's
        /// thread to open a project, unless the command line names one (OnOpenFile opens that).
        /// </summary>
        private void OpenOpenProjectFileDialog()
        {
            // Blocks the calling thread until _eventInterval is signalled.
            _eventInterval.WaitOne();
            if (string.IsNullOrEmpty(_commandLineParser.FileName))
            {
                // The dialog is scheduled on _currentTaskScheduler rather than opened directly
                // from this waiting thread.
                Task.Factory.StartNew(OpenProjectWithDialogAsync, CancellationToken.None, TaskCreationOptions.None, _currentTaskScheduler);
            }
        }

        /// <summary>
        /// The open dialog of the projects; nothing opens when the user cancels it.
        /// </summary>
        private async Task OpenProjectWithDialogAsync()
        {
            string fileName;
            try
            {
                // The filter offers both project extensions, and index 1 selects that filter; a
                // cancel thrown by the dialog means nothing opens.
                fileName = _showOpenFileDialog.Show(Resources.FileChoosing, Resources.String14 + " (*.owle;*.owl)|*.owle;*.owl", 1, this);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            // An empty name likewise opens nothing.
            if (!string.IsNullOrEmpty(fileName))
            {
                await OpenProjectFileAsync(fileName);
            }
        }

        private Task OnOpenFile()
        {
            // Opens the file named on the command line.
            return OpenProjectFileAsync(_commandLineParser.FileName);
        }

        private Task OnCommandInfoLine()
        {
            // The presenter receives the log writing and log cleaning services for this
            // command-line mode.
            return _presenter.OpenFileCommandArgAsync(_writeToFileService, _cleanLogFilesService);
        }

        private async void OnPipeLine(string pipeName)
        {
            try
            {
                // WithAggregatedExceptions makes failures arrive as an AggregateException, which
                // is the only exception type caught here.
                await _presenter.PipeLineCommandAsync(pipeName).WithAggregatedExceptions();
            }
            catch (AggregateException exception)
            {
                // Flattening reaches the innermost exception, and its full text, including the
                // stack trace, is shown.
                MessageBoxEx.Show(exception.Flatten().GetBaseException().ToString(), Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this, null, null);
            }
        }

        private void PanelStatusOnMouseMove(object sender, MouseEventArgs e)
        {
            // Mouse moves can arrive before the presenter exists; they are then ignored.
            _presenter?.SimulatorTimePopupToolTip(e.Location);
        }

        /// <summary>
        /// Gives the property under the cursor of the grid its default value back.
        /// </summary>
        private void OnResetProperty(object sender, EventArgs e)
        {
            var item = propertyGrid.SelectedGridItem;
            // Rows without a property descriptor, such as category rows, have nothing to reset.
            if (item?.PropertyDescriptor == null)
            {
                return;
            }
            propertyGrid.ResetSelectedProperty();
            // A reset changes the element, so the program is flagged for an update just as after
            // any other edit.
            SetNeedUpdateProgram();
        }

        /// <summary>
        /// The page of the help that the active control names, or the contents of the help.
        /// </summary>
        private void Form1_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // The event is marked handled so it does not travel on to the parent controls.
            hlpevent.Handled = true;
            var pages = _presenter.GetHelpPages();
            var key = ActiveControl?.Name;
            // The help page is looked up by the active control's name; without a match, or without
            // pages, the help contents open.
            if (pages != null && key != null && pages.TryGetValue(key, out var page))
            {
                Help.ShowHelp(this, _helpProvider.HelpNamespace, HelpNavigator.Topic, page);
                return;
            }
            Help.ShowHelp(this, _helpProvider.HelpNamespace);
        }

        private void OnCurrentConnectionNameChanged(object sender, EventArgs e)
        {
            // Re-posted to the window's thread when raised elsewhere.
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(OnCurrentConnectionNameChanged), sender, e);
                return;
            }
            statusPanelPort.Text = _device.GetConnectionName();
        }

        /// <summary>
        /// The button of the updates comes up in the status bar once a new version is known.
        /// </summary>
        private void OnUpdatesStatusPanelShowing(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(OnUpdatesStatusPanelShowing), sender, e);
                return;
            }
            // The presenter returns the updates panel, which is now made visible.
            _presenter.GetUpdatesStatusPanel(_showApplicationUpdates, this).Visible = true;
        }

        private void OnPresenterOnSimulatorTimeCycleChanged(object sender, uint timeCycle)
        {
            // The cycle is formatted with the invariant culture and written only when it differs;
            // for example, 10 against the text "10" changes nothing.
            var text = timeCycle.ToString(CultureInfo.InvariantCulture);
            if (!string.Equals(text, comboCycleMs.ControlText, StringComparison.InvariantCulture))
            {
                comboCycleMs.ControlText = text;
            }
        }

        /// <summary>
        /// The presenter makes the tabs of the documents; they open here on the window's thread.
        /// </summary>
        private void OnDocumentAdded(object sender, NUIDocument document)
        {
            // Invoke waits, unlike the BeginInvoke calls elsewhere, so the document has been added
            // by the time the raiser continues.
            if (InvokeRequired)
            {
                Invoke(new EventHandler<NUIDocument>(OnDocumentAdded), sender, document);
                return;
            }
            // A document that is already open is not added again.
            if (dockManager.DocumentManager.Documents.Contains(document))
            {
                return;
            }
            // Painting is suspended while the document is added, and the property panel is enabled
            // for it.
            dockManager.SuspendPainting();
            if (!panelProperty.Enabled)
            {
                panelProperty.Enabled = true;
            }
            dockManager.DocumentManager.AddDocument(document);
            dockManager.ResumePainting(true);
        }

        private void OnPresenterWatchPanelVisibleChanged(object sender, EventArgs e)
        {
            // Shows or closes the watch panel and keeps its command's check mark equal to the
            // presenter's flag.
            if (_presenter.WatchPanelVisible)
            {
                _presenter.ShowDockingPanel(_watchPanel);
            }
            else
            {
                _watchPanel.Close();
            }
            _watchPanelCommand.Checked = _presenter.WatchPanelVisible;
        }

        /// <summary>
        /// The project is for another device now: the library offers that device's elements.
        /// </summary>
        private void OnPresenterProjectDeviceDescriptionChanged(object sender, EventArgs e)
        {
            // The library is rebuilt only when the active document's client is a view panel.
            var viewPanel = dockManager.DocumentManager.ActiveDocument?.Client as IViewPanel;
            if (viewPanel != null)
            {
                _presenterLibrary.ReinitializeLibrary(viewPanel);
            }
            // The View menu is rebuilt so that it holds the current visualization module's panel
            // commands.
            _panelCommandsController.ReplaceCommands(viewCommand.Commands, GetDockManagerCommands());
        }

        private void WatchPanelOnClosed(object sender, PanelEventArgs e)
        {
            // Closing the panel by itself clears the presenter's flag, keeping the two in step.
            _presenter.WatchPanelVisible = false;
        }
    }
}

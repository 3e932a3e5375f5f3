/*
 * Main-window logic for message boxes, startup dialogs, a command-line project, a named pipe,
 * dock-panel menu commands, status-bar clicks and device discovery. Status-bar clicks are resolved
 * through _clickableStatusPanels, which maps panels to ActionCommandEx objects like those built by
 * GetClickableStatusPanels. Commands run only on a left click and only when their CanExecute
 * allows it. Device discovery is paused while the port-settings dialog is open and restarted
 * afterwards. Async work that touches controls resumes on the UI thread, either through a captured
 * synchronization context or by awaiting from an async handler.
 */
using Jalmenex.General.Interfaces;
namespace ProgramRelayFBD
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Globalization;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Windows.Forms;
	using Nevron.Diagram;
	using Nevron.Diagram.WinForm;
	using Nevron.UI.WinForm.Controls;
	using Nevron.UI.WinForm.Docking;
	using Jalmenex.ExternalInterfaces;
	using Jalmenex.General;
	using Jalmenex.ProgrammableRelay;
	using ProgramRelayFBD.Behaviors;
	using ProgramRelayFBD.DomainLayer.Entities;
	using ProgramRelayFBD.DomainLayer.Entities.Commands;
	using ProgramRelayFBD.Helper;
	using ProgramRelayFBD.Properties;

	public partial class Form1 : NForm,
						 ILibraryView,
						 IFormView,
						 IWindow,
						 Jalmenex.ExternalInterfaces.IModifiedEventHandler,
						 IScanDevice,
						 IDockManagerContainer,
						 IStatusBarOwner,
						 IObjectPropertyView,
						 IDeviceDescriptionContainer,
						 ProgramRelayFBD.DomainLayer.Interfaces.IMacroContainer,
						 ProgramRelayFBD.DomainLayer.Interfaces.IListMacroes,
						 IUpdateUserProgramService,
						 ISerializationView,
						 IManagerHelloWindow,
						 IProgress<Tuple<int, object>>,
						 Jalmenex.ExternalInterfaces.IDeviceDescriptor
	{
		/// <summary>
		/// Shows the message in a modal OK box owned by this form, titled with the brand's
		/// application title and using the error image.
		/// </summary>
		private void amv(string message)
		{
			MessageBoxEx.Show((IWin32Window)this, message, Brand.Current.AppTitle, MessageBoxButtons.OK, (Image)JalmenexSystemImages.Error);
		}

		private void ShowInfoOfNewVersion()
		{
			// The wait cursor stays active until the modal dialog below is closed, because the
			// dialog runs inside the using block.
			using (new WaitCursor((Control)this))
			{
				this._helloFormPresenter.SetTextAction(Resources.String254);
				using (InfoOfNewVersionForm form = new InfoOfNewVersionForm(true, this._helloFormPresenter))
					form.ShowDialog((IWin32Window)this);
			}
		}

		private void OpenCommandLineProject(CommandLineParser commandLineParser)
		{
			DefaultErrorStreamOut errorStream = new DefaultErrorStreamOut(this);
			// The continuation is scheduled on the synchronization context captured at this call,
			// so the method must be called from the UI thread. ContinueWith has no options here,
			// so the panel commands are refreshed even if opening the project faults or is
			// canceled.
			this._serializationPresenter.OpenFileProjectAsync(commandLineParser.FileName, errorStream).ContinueWith((Action<Task<IDocument>>)(t =>
			{
				this.SetNeedUpdateProgram();
				this._panelCommandsController.ReplaceCommands(this.viewCommand.Commands, this.CreatePanelCommands());
			}), TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// Because this is async void, any failure from creating the pipe must be caught here.
		/// Otherwise it would be raised on the synchronization context instead of reaching a
		/// caller.
		/// </summary>
		private async void CreateNamedPipe(string pipeName)
		{
			try
			{
				await this._presenter.CreateNamedPipeAsync(pipeName).WithAggregatedExceptions();
			}
			catch (Exception ex)
			{
				// Shows the innermost exception's full ToString text, which includes its stack
				// trace, not just its message.
				MessageBoxEx.Show((IWin32Window)this, ex.GetBaseException().ToString(), Brand.Current.AppTitle, MessageBoxButtons.OK, (Image)JalmenexSystemImages.Exclamation);
			}
		}

		private void ShowHelloForm()
		{
			// The dialog is shown without an owner window, unlike the other dialogs in this form.
			using (HelloForm form = new HelloForm(this._helloFormPresenter))
				form.ShowDialog();
		}

		private void OnCommandCollectionChanged(Managers.CommandCollection collection) => this.UpdateToolbar();

		private void DisposeResources()
		{
			this.device.Dispose();
			this.eventInterval.Close();
			((Component)this.dockManager).Dispose();
			this.presenterLibrary.Dispose();
			((Component)this._watchPanel).Dispose();
			((Component)this._variablesPanel).Dispose();
			this._panelCommandsController.Dispose();
			((Component)this._watchPanelCommand).Dispose();
		}

		private void ShowStatusPortSettings(object sender, EventArgs e) => this.statusPanelPort.Text = this.device.GetConnectionName();

		private void OnUpdatesStatusChanged(object sender, EventArgs e) => this.OnShowUpdatesStatusPanel();

		private void OnCycleMsChanged(object sender, uint value)
		{
			string str = value.ToString((IFormatProvider)CultureInfo.InvariantCulture);
			// Compares the invariant-culture text with what the combo already shows, so an
			// unchanged value is not written again. For example, a value of 100 gives "100", and a
			// combo already showing "100" is left as is.
			if (string.Equals(str, ((NControlHostCommand)this.comboCycleMs).ControlText, StringComparison.InvariantCulture))
				return;
			((NControlHostCommand)this.comboCycleMs).ControlText = str;
		}

		private void AddDocumentOnMainThread(object __, NUIDocument document)
		{
			// Painting stays suspended while the property panel is enabled and the document is
			// added. ResumePainting(true) then redraws the dock manager once.
			this.dockManager.SuspendPainting();
			if (!((Control)this.panelProperty).Enabled)
				((Control)this.panelProperty).Enabled = true;
			this.dockManager.DocumentManager.AddDocument(document);
			this.dockManager.ResumePainting(true);
		}

		private void OnStatusBarPanelClicked(object sender, StatusBarPanelClickEventArgs args)
		{
			// Right or middle clicks, and panels that have no entry in the map, are ignored.
			if (args.Button != MouseButtons.Left || !this._clickableStatusPanels.TryGetValue(args.StatusBarPanel, out ActionCommandEx value))
				return;
			// CanExecute lets a command refuse while it is busy. For example, the port panel
			// refuses while its settings dialog is open.
			if (value.CanExecute())
				value.Execute();
		}

		private void OnStatusBarMouseMove(object sender, MouseEventArgs args)
		{
			Cursor cursor = Cursors.Default;
			Point screen = Cursor.Position;
			// Cursor.Position is in screen coordinates, so it is converted to status-bar client
			// coordinates before hit-testing the panels.
			if (this._presenter.IsStatusPanelClickable(this._presenter.HitTestStatusPanel(
				((Control)this.statusBar).PointToClient(screen), 
				this.statusBar.Panels.Cast<NStatusBarPanel>()), 
				this._clickableStatusPanels))
				cursor = Cursors.Hand;
			// Assigns the cursor only when it changes, so repeated mouse-move events do not set
			// the same cursor again.
			if (cursor == ((Control)this.statusBar).Cursor)
				return;
			((Control)this.statusBar).Cursor = cursor;
		}

		private void OnWatchPanelClosed(object sender, PanelEventArgs e)
		{
			this._presenter.WatchPanelVisible = false;
			this._presenter.MainFrameFacade.ClearControlCollectionDockingPanel(this._watchPanel);
		}

		private void UpdateResetMenuItem(ToolStripMenuItem menuItem)
		{
			// A grid item with no property descriptor, such as a category row, leaves the menu
			// item's enabled state unchanged.
			PropertyDescriptor descriptor = ((PropertyGrid)this.propertyGrid).SelectedGridItem.PropertyDescriptor;
			if (descriptor == null)
				return;
			menuItem.Enabled = descriptor.CanResetValue(((PropertyGrid)this.propertyGrid).SelectedObject);
		}

		private static bool IsMainView(NView item)
		{
			return string.Equals(((Control)item).Name, Resources.MainView, StringComparison.InvariantCulture);
		}

		private static bool IsConnector(NStyleableElement key) => (object)key is Connector;

		/// <summary>
		/// Used on groups keyed by IsConnector, so a true key marks the group that holds the
		/// connectors.
		/// </summary>
		private static bool IsConnectorGroup(IGrouping<bool, NStyleableElement> item)
		{
			return item.Key;
		}

		private static bool IsNotConnectorGroup(IGrouping<bool, NStyleableElement> item)
		{
			return !item.Key;
		}

		private static bool IsPersistentStorage(StorageDescription item)
		{
			return item.StorageType == StorageType.Persistent;
		}

		private static bool IsOperationCanceled(Exception item) => item is OperationCanceledException;

		/// <summary>
		/// This is an iterator, so each enumeration builds new command objects and subscribes new
		/// handlers. Each lambda captures its own local command, which keeps the handlers tied to
		/// the right menu item. Visualization commands, when a module exists, are yielded between
		/// the Variables command and the reset-layout command.
		/// </summary>
		public IEnumerable<NCommand> GetDockManagerCommands()
		{
			NCommand libPanelCmd = new NCommand()
			{
				Checked = true,
				Properties = {
					Text = Resources.String540
				}
			};
			libPanelCmd.Click += (sender, e) => this._presenter.OnShowPanel(libPanelCmd, this.panelLibrary);
			libPanelCmd.QueryUIState += (sender, e) => this._presenter.OnStatePanel(libPanelCmd, this.panelLibrary);
			yield return libPanelCmd;
			NCommand propPanelCmd = new NCommand()
			{
				Checked = true,
				Properties = {
					Text = Resources.String555
				}
			};
			propPanelCmd.Click += (sender, e) => this._presenter.OnShowPanel(propPanelCmd, this.panelProperty);
			propPanelCmd.QueryUIState += (sender, e) => this._presenter.OnStatePanel(propPanelCmd, this.panelProperty);
			yield return propPanelCmd;
			NCommand variablesPanelCmd = new NCommand()
			{
				Checked = true,
				Properties = {
					Text = Resources.Variables
				}
			};
			variablesPanelCmd.Click += (sender, e) => this._presenter.OnShowPanel(variablesPanelCmd, this._variablesPanel);
			variablesPanelCmd.QueryUIState += (sender, e) => this._presenter.OnStatePanel(variablesPanelCmd, this._variablesPanel);
			yield return variablesPanelCmd;
			Jalmenex.ExternalInterfaces.IModuleVisualization visualization = this._presenter.VisualizationModule;
			if (visualization != null)
			{
				// The module's commands are copied into an array before any are yielded.
				NCommand[] array = visualization.GetCommands(this.dockManager).ToArray<NCommand>();
				for (int index = 0; index < array.Length; ++index)
				{
					NCommand nCommand = array[index];
					yield return nCommand;
				}
				array = (NCommand[])null;
			}
			NCommand resetLayotCommand = new NCommand()
			{
				Properties = {
					Text = Resources.ResetPanelLayot
				}
			};
			resetLayotCommand.Click += new CommandEventHandler(this.OnResetPanelsLayotClick);
			yield return resetLayotCommand;
		}

		private void OnlineOfflineModeCore()
		{
			// Flips the current mode. Switching to offline turns communication off with the
			// "OFFLINE" label and the status icon, while switching back to online turns
			// communication on.
			bool isOfflineMode = !this._presenter.IsOfflineMode;
			this._presenter.IsOfflineMode = isOfflineMode;
			if (isOfflineMode)
				this.TurnOffCommunication("OFFLINE", Resources.TurnOnOnlineMode, NativeMethods.ConvertBitmapToIcon(Resources.StatusOFF_16));
			else
				this.TurnOnCommunication();
		}

		private void ShowCheckUpdatesForm() => this._presenter.ShowCheckUpdatesForm(this);

		private bool CanExecuteMessageCommand()
		{
			// The message panel is clickable only when its Tag holds CompilerErrorData with at
			// least one node. A missing Tag or any other type counts as zero nodes.
			return ((((StatusBarPanel)this.statusPanelMessage).Tag is CompilerErrorData tag ? tag.Nodes.Count : 0) > 0);
		}

		private IEnumerable<ValueTuple<StatusBarPanel, ActionCommandEx>> GetClickableStatusPanels()
		{
			// This flag is captured by both the action and its CanExecute delegate. While the
			// port-settings dialog is open, further clicks on the port panel are therefore
			// refused.
			bool isPortSettingsOpened = false;
			// The async lambda is wrapped as an Action, so it runs as async void. The finally
			// block clears the flag even if ShowPortSettings throws.
			yield return new ValueTuple<StatusBarPanel, ActionCommandEx>((StatusBarPanel)this.statusPanelPort, new ActionCommandEx(new Action(async () =>
			{
				isPortSettingsOpened = true;
				try
				{
					await this.ShowPortSettings();
				}
				finally
				{
					isPortSettingsOpened = false;
				}
			}), () => !isPortSettingsOpened));
			yield return new ValueTuple<StatusBarPanel, ActionCommandEx>((StatusBarPanel)this.statusNameDevice, new ActionCommandEx(new Action(this.OnlineOfflineModeCore), () => true));
			yield return new ValueTuple<StatusBarPanel, ActionCommandEx>((StatusBarPanel)this._presenter.GetUpdatesStatusPanel(), new ActionCommandEx(new Action(this.ShowCheckUpdatesForm), () => true));
			yield return new ValueTuple<StatusBarPanel, ActionCommandEx>((StatusBarPanel)this.statusPanelMessage, new ActionCommandEx(new Action(this.OnStatusPanelMessageCommandExecute), new Func<bool>(this.CanExecuteMessageCommand)));
		}

		private async Task DoDiscoveryDevices()
		{
			// Discovery is stopped before the port-settings dialog opens. If stopping it throws,
			// the exception leaves this method before the dialog is shown.
			await this.EndDiscoveringDevices();
			try
			{
				// Communication is turned on only when the user confirms with OK and the
				// application is not in offline mode.
				if (this._presenter.ShowPortSettings(this.device, this) == DialogResult.OK && !this._presenter.IsOfflineMode)
					this.TurnOnCommunication();
				this.BeginDiscoveringDevices(null);
			}
			catch (Exception ex)
			{
				MessageBoxEx.Show((IWin32Window)this, ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, (Image)JalmenexSystemImages.Exclamation);
				// Discovery is restarted on the error path as well, so a failed settings dialog
				// does not leave discovery stopped.
				this.BeginDiscoveringDevices(null);
			}
		}
	}
}

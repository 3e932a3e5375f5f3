/*
 * Hosts the variables manager dialog. It shows one variable table page at a time in a container,
 * with a side tab strip for switching pages, a filter box, and a toolbar filled with the active
 * page's commands. The presenter's CurrentPage drives the shown page, the selected tab and the
 * window title through data bindings. The filter text, the filter panel's visibility and the clear
 * button's state follow other presenter properties. When a page is shown, its commands replace the
 * previous ones in both the toolbar and the global commands manager. They are deregistered again
 * when the form is disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    public sealed class VariablesManagerForm : NForm
    {
        #region Fields
        /// <summary>
        /// Created on the first context menu request, reused after that, and disposed with the
        /// form.
        /// </summary>
        private NContextMenu _contextMenu;
        private readonly ManagerVariablesPresenter _presenter;
        private readonly ApplicationLayer.SchemeEditor.IVariableReferenceService _variableReferenceService;

        private IContainer components = new Container();
        private NButton okButton;
        private Panel panel2;
        private NTabStrip tabStrip;
        private Panel pageContainer;
        private ToolTip clearButtonToolTip;
        private TableLayoutPanel topPanel;
        private WatermarkTextBox filterTextBox;
        private NButton clearFilterButton;
        private NButton DeleteButton;
        private NButton DuplicateButton;
        private NButton CreateButton;
        private NToolbar commandsBar;
        #endregion

        [Bindable(true, BindingDirection.TwoWay)]
        public Control SelectedPage
        {
            // Returns the first control in the container that is a variable table page, or null if
            // none is shown.
            get { return (Control)pageContainer.Controls.OfType<IVariablesTablePage>().FirstOrDefault(); }
            set
            {
                var collection = pageContainer.Controls;
                // Setting the page that is already shown does nothing, so repeated binding pushes
                // of the same page neither rebuild it nor re-register its commands.
                if (collection.IndexOf(value) >= 0)
                    return;

                collection.Clear();
                collection.Add(value);
                // The old page's commands are deregistered before the bar is cleared, so the
                // commands manager stops updating commands that are no longer shown.
                Program.CommandsManager.DeregisterCommands(commandsBar.Commands.ToArray());
                commandsBar.Commands.Clear();
                var commandsPage = value as IVariablesCommandsPage;
                // A page that offers no commands leaves the toolbar empty.
                if (commandsPage != null)
                {
                    NCommand[] commands = commandsPage.VariablesCommands.ToArray();
                    commandsBar.Commands.AddRange(commands);
                    Program.CommandsManager.RegisterCommands(commands, commandsPage.UpdateCommandsStatus);
                }

                (value as IVariablesTablePage)?.OnActivated();
            }
        }

        #region Constructors
        public VariablesManagerForm()
        {
            InitializeComponent();
        }

        internal VariablesManagerForm(ManagerVariablesPresenter presenter, ApplicationLayer.SchemeEditor.IVariableReferenceService variableReferenceService,
            int viewWidth, int viewHeight)
            : this()
        {
            components = new Container();
            components.Add(clearButtonToolTip);
            _presenter = presenter;
            _variableReferenceService = variableReferenceService;
            // A size of zero keeps the designer's width or height.
            if (viewWidth != 0)
                Width = viewWidth;
            if (viewHeight != 0)
                Height = viewHeight;
            // The binding source is added to the form's container, so Dispose releases it together
            // with the form.
            var source = new BindingSource(components){presenter};
            // Two-way binding: a presenter page change shows that page, and a SelectedPage change
            // is written back at once.
            var firstBinding = new Binding(nameof(SelectedPage), source, MVP.BaseViewModel.GetPropertyName(() => presenter.CurrentPage), false,
                DataSourceUpdateMode.OnPropertyChanged);
            
            DataBindings.Add(firstBinding);
            // The tab strip works with tabs, not pages. Format picks the tab whose Param is the
            // presenter's page. Parse turns a chosen tab back into the page stored in its Param.
            var secondBinding = new Binding(nameof(tabStrip.SelectedTab), source, MVP.BaseViewModel.GetPropertyName(() => presenter.CurrentPage), true,
                DataSourceUpdateMode.OnPropertyChanged);
            secondBinding.Format += (sender, args) =>
                args.Value = tabStrip.Tabs.Cast<NTab>().FirstOrDefault(item => args.Value == item.Param);
            secondBinding.Parse += (sender, args) => args.Value = ((NTab) args.Value).Param as IVariablesTablePage;
            tabStrip.DataBindings.Add(secondBinding);

            var thirdBinding = new Binding(nameof(tabStrip.SelectedIndex), source, MVP.BaseViewModel.GetPropertyName(() => presenter.CurrentPage), false,
                DataSourceUpdateMode.OnPropertyChanged);
            // Maps the current page to its position in the presenter's page list, which gives -1
            // when the page is not in the list.
            thirdBinding.Format += (sender, args) => args.Value = presenter.Pages.IndexOf(args.Value as IVariablesTablePage);
            tabStrip.DataBindings.Add(thirdBinding);

            var fourBinding = new Binding(nameof(Text), source, MVP.BaseViewModel.GetPropertyName(() => presenter.CurrentPage), false,
                DataSourceUpdateMode.Never);
            // The title comes from the current page. When no page is set it falls back to the
            // generic manager title, and the title is never written back to the presenter.
            fourBinding.Format +=
                (sender, args) =>
                    args.Value = args.Value is IVariablesTablePage ? 
                        ((IVariablesTablePage) args.Value).GetTitleOwnerWindow() : 
                        Resources.VariableManagerString;
            DataBindings.Add(fourBinding);

            clearFilterButton.DataBindings.Add("Enabled", source, nameof(ManagerVariablesPresenter.CanClearFilter), false,
                DataSourceUpdateMode.OnPropertyChanged);
            topPanel.DataBindings.Add("Visible", source, nameof(ManagerVariablesPresenter.FilterVisible), false,
                DataSourceUpdateMode.OnPropertyChanged);
            filterTextBox.DataBindings.Add("Text", source, nameof(ManagerVariablesPresenter.FilterText), false,
                DataSourceUpdateMode.OnPropertyChanged);
            this.ReadBindingsOnPropertyChanged(presenter);
           
            // One tab is created per presenter page, in presenter order, with the page in Param.
            // This is what the tab bindings' Format and Parse rely on. Each page is docked to fill
            // the container, and its Enter and context menu events are wired to this form.
            tabStrip.Tabs.AddRange(_presenter.Pages.Select(item =>
            {
                var page = new NTab {Text = item.Title, Param = item};
                ((Control)item).Dock = DockStyle.Fill;
                item.EnterPressed += (sender, args) => OnPageOk((IVariablesTablePage)sender);
                item.ContextMenuShow += OnContextMenuShow;
                return page;
            }).ToArray());
            // Every page added to the container takes focus as soon as it is shown.
            pageContainer.ControlAdded += (sender, args) => args.Control.Focus();
            // The presenter can veto closing the dialog.
            Closing += (sender, args) => args.Cancel = !presenter.CanCloseManager();
            Disposed += (a, b) => _contextMenu?.Dispose();
            Load += OnLoad;
        }
        #endregion

        #region Methods

        #region Public methods
        /// <summary>
        /// Escape closes the dialog, unless a variable is being edited or the filter has focus.
        /// With the filter focused, Escape returns focus to the current page instead. Ctrl+F
        /// focuses the filter. For other keys, the first enabled toolbar command with a matching
        /// shortcut is clicked, and base processing still runs.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape && !_presenter.IsVariableInEditMode && !filterTextBox.Focused)
            {
                Close();
                return true;
            }
            else if (keyData == Keys.Escape && filterTextBox.Focused)
            {
                _presenter.CurrentPage.Focus();
                return true;
            }

            if(keyData == (Keys.F | Keys.Control))
                return filterTextBox.Focus();

            var command =
                commandsBar.Commands.OfType<NCommand>().FirstOrDefault(c => c.Properties.Shortcut.Keys == keyData && c.Enabled);
            command?.PerformClick();

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Program.CommandsManager.DeregisterCommands(commandsBar.Commands.ToArray());
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Private methods
        private void OnLoad(object o, EventArgs eventArgs)
        {
            try
            {
                // A failure while preparing the first page is reported in a posted message box and
                // does not stop the form from loading.
                _presenter.InitializeCurrentPage();
            }
            catch (Exception ex)
            {
                PostExclamationMessage(this, ex.Message);
            }
            // Mono disables each window open when the modal loop of the dialog starts, so the panel
            // beside the table opens once the loop runs.
            BeginInvoke(new Action(() =>
                _presenter.OpenNetworkVariableExtensionPanel(new InfrastructureLayer.Details.VariableTable.OpenNetworkVariableExtensionPanelCommand(this))));
        }

        private static void PostExclamationMessage(IWin32Window owner, string message)
        {
            // Posting defers the message box until the current handler returns, so the dialog
            // finishes loading first.
            SynchronizationContext.Current.Post(a =>
                MessageBoxEx.Show(owner, message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation), null);
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void OnPageOk(IVariablesTablePage page)
        {
            // The page can refuse the Enter action, and the dialog then stays open.
            if (!page.OnOk()) return;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void OnContextMenuShow(object sender, ActionEventArgs<IVariableDescriptor> e)
        {
            // Variables without a name get no context menu.
            if (string.IsNullOrEmpty(e.Value.NameVariable)) return;
            if (_contextMenu == null)
                _contextMenu = new NContextMenu();
            // The menu is rebuilt on every request: the references command first, then the
            // commands of the page that raised the event.
            _contextMenu.Commands.Clear();
            _contextMenu.Commands.Add(ManagerVariablesCommandFactory.GetVariableReferencesCommand(e.Value, this,
                _variableReferenceService));
            _contextMenu.Commands.AddRange(((IVariablesTablePage)sender).GetContextMenuCommands());
            _contextMenu.Show(sender, Cursor.Position);
        }

        private void OnClearFilterButtonClick(object sender, EventArgs e)
        {
            _presenter.ClearFilter();
        }

        private void commandsBar_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicking the toolbar gives it focus, taking focus away from the page or the filter
            // box.
            commandsBar.Focus();
        }

        /// <summary>
        /// Lays out the dialog: the tab strip is docked right, the OK button sits in a bottom
        /// panel, and the top panel holds the toolbar, filter box and clear button in three
        /// columns. The page container fills the remaining space.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.okButton = new Nevron.UI.WinForm.Controls.NButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.tabStrip = new Nevron.UI.WinForm.Controls.NTabStrip();
            this.pageContainer = new System.Windows.Forms.Panel();
            this.clearButtonToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.clearFilterButton = new Nevron.UI.WinForm.Controls.NButton();
            this.topPanel = new System.Windows.Forms.TableLayoutPanel();
            this.filterTextBox = new Jalmenex.ExternalInterfaces.WatermarkTextBox();
            this.commandsBar = new Nevron.UI.WinForm.Controls.NToolbar();
            this.DeleteButton = new Nevron.UI.WinForm.Controls.NButton();
            this.DuplicateButton = new Nevron.UI.WinForm.Controls.NButton();
            this.CreateButton = new Nevron.UI.WinForm.Controls.NButton();
            this.panel2.SuspendLayout();
            this.topPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.okButton.Location = new System.Drawing.Point(671, 10);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = false;
            this.okButton.Click += new System.EventHandler(this.OnOkClick);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Transparent;
            this.panel2.Controls.Add(this.okButton);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 374);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(774, 42);
            this.panel2.TabIndex = 3;
            // 
            // tabStrip
            // 
            this.tabStrip.Dock = System.Windows.Forms.DockStyle.Right;
            this.tabStrip.Location = new System.Drawing.Point(754, 0);
            this.tabStrip.Name = "tabStrip";
            this.tabStrip.Selectable = true;
            this.tabStrip.SelectedIndex = -1;
            this.tabStrip.Size = new System.Drawing.Size(20, 374);
            this.tabStrip.TabAlign = Nevron.UI.WinForm.Controls.TabAlign.Right;
            this.tabStrip.TabIndex = 2;
            this.tabStrip.Text = "tabStrip";
            this.tabStrip.Transparent = true;
            // 
            // pageContainer
            // 
            this.pageContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pageContainer.Location = new System.Drawing.Point(0, 28);
            this.pageContainer.Name = "pageContainer";
            this.pageContainer.Padding = new System.Windows.Forms.Padding(2, 2, 2, 0);
            this.pageContainer.Size = new System.Drawing.Size(754, 346);
            this.pageContainer.TabIndex = 1;
            // 
            // clearFilterButton
            // 
            this.clearFilterButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.clearFilterButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.clearFilterButton.Enabled = false;
            this.clearFilterButton.Image = ProgramRelayFBD.Properties.Resources.Clean_16;
            this.clearFilterButton.Location = new System.Drawing.Point(729, 3);
            this.clearFilterButton.Name = "clearFilterButton";
            this.clearFilterButton.Size = new System.Drawing.Size(22, 22);
            this.clearFilterButton.TabIndex = 3;
            this.clearButtonToolTip.SetToolTip(this.clearFilterButton, ProgramRelayFBD.Properties.Resources.ClearFilterVariablesButtonTooltip);
            this.clearFilterButton.UseVisualStyleBackColor = false;
            this.clearFilterButton.Click += new System.EventHandler(this.OnClearFilterButtonClick);
            // 
            // topPanel
            // 
            this.topPanel.AutoSize = true;
            this.topPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.topPanel.BackColor = System.Drawing.Color.White;
            this.topPanel.ColumnCount = 3;
            this.topPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.topPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.topPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.topPanel.Controls.Add(this.filterTextBox, 1, 0);
            this.topPanel.Controls.Add(this.clearFilterButton, 2, 0);
            this.topPanel.Controls.Add(this.commandsBar, 0, 0);
            this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.topPanel.Location = new System.Drawing.Point(0, 0);
            this.topPanel.Name = "topPanel";
            this.topPanel.RowCount = 1;
            this.topPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.topPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.topPanel.Size = new System.Drawing.Size(754, 28);
            this.topPanel.TabIndex = 1;
            // 
            // filterTextBox
            // 
            this.filterTextBox.Dock = System.Windows.Forms.DockStyle.Right;
            this.filterTextBox.Location = new System.Drawing.Point(423, 5);
            this.filterTextBox.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.filterTextBox.MaximumSize = new System.Drawing.Size(300, 4);
            this.filterTextBox.MinimumSize = new System.Drawing.Size(50, 18);
            this.filterTextBox.Name = "filterTextBox";
            this.filterTextBox.Size = new System.Drawing.Size(300, 18);
            this.filterTextBox.TabIndex = 4;
            this.filterTextBox.Watermark = ProgramRelayFBD.Properties.Resources.Search;
            // 
            // commandsBar
            // 
            this.commandsBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.commandsBar.HasGripper = false;
            this.commandsBar.Location = new System.Drawing.Point(3, 3);
            this.commandsBar.MaximumSize = new System.Drawing.Size(0, 22);
            this.commandsBar.Name = "commandsBar";
            this.commandsBar.Size = new System.Drawing.Size(20, 20);
            this.commandsBar.MouseClick += new System.Windows.Forms.MouseEventHandler(this.commandsBar_MouseClick);
            // 
            // DeleteButton
            // 
            this.DeleteButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.DeleteButton.Image = ProgramRelayFBD.Properties.Resources.Delete_16;
            this.DeleteButton.Location = new System.Drawing.Point(64, 0);
            this.DeleteButton.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.DeleteButton.Name = "DeleteButton";
            this.DeleteButton.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Office2007Silver;
            this.DeleteButton.Palette.BlendStyle = Nevron.UI.BlendStyle.Glass;
            this.DeleteButton.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
            this.DeleteButton.Size = new System.Drawing.Size(22, 22);
            this.DeleteButton.TabIndex = 2;
            this.DeleteButton.UseVisualStyleBackColor = false;
            // 
            // DuplicateButton
            // 
            this.DuplicateButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.DuplicateButton.Image = ProgramRelayFBD.Properties.Resources.Copy_16;
            this.DuplicateButton.Location = new System.Drawing.Point(32, 0);
            this.DuplicateButton.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.DuplicateButton.Name = "DuplicateButton";
            this.DuplicateButton.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Office2007Silver;
            this.DuplicateButton.Palette.BlendStyle = Nevron.UI.BlendStyle.Glass;
            this.DuplicateButton.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
            this.DuplicateButton.Size = new System.Drawing.Size(22, 22);
            this.DuplicateButton.TabIndex = 1;
            this.DuplicateButton.UseVisualStyleBackColor = false;
            // 
            // CreateButton
            // 
            this.CreateButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CreateButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.CreateButton.Image = ProgramRelayFBD.Properties.Resources.About_16;
            this.CreateButton.Location = new System.Drawing.Point(0, 0);
            this.CreateButton.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Office2007Silver;
            this.CreateButton.Palette.BlendStyle = Nevron.UI.BlendStyle.Glass;
            this.CreateButton.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
            this.CreateButton.Size = new System.Drawing.Size(22, 22);
            this.CreateButton.TabIndex = 0;
            this.CreateButton.UseVisualStyleBackColor = false;
            // 
            // VariablesManagerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(774, 416);
            this.CloseButton = false;
            this.Controls.Add(this.pageContainer);
            this.Controls.Add(this.topPanel);
            this.Controls.Add(this.tabStrip);
            this.Controls.Add(this.panel2);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VariablesManagerForm";
            this.ShowCaptionImage = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Менеджер переменных";
            this.panel2.ResumeLayout(false);
            this.topPanel.ResumeLayout(false);
            this.topPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #endregion
    }
}

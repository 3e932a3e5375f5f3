/*
 * Hosts a window that shows one variables-table page at a time, all of them supplied by a
 * ManagerVariablesPresenter. The presenter's CurrentPage is bound to the shown page, to the
 * selected tab (both as a tab object and as an index), and to the window title, so a change on
 * either side moves the others. Each page raises EnterPressed, which can close the window with OK,
 * and ContextMenuShow, which builds a shared context menu. The presenter decides whether the
 * window may close, and its first page is set up on Load.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MVP;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    public sealed partial class ManagerVariablesForm : NForm
    {
	    private NContextMenu _contextMenu;
		private readonly ManagerVariablesPresenter _presenter;
	    private readonly DomainLayer.Interfaces.IVariableReferenceService _variableReferenceService;

	    public ManagerVariablesForm()
        {
            components = new System.ComponentModel.Container();
            InitializeComponent();
        }

		internal ManagerVariablesForm(ManagerVariablesPresenter presenter, DomainLayer.Interfaces.IVariableReferenceService variableReferenceService)
            : this()
        {
			components = components ?? new System.ComponentModel.Container();

			_presenter = presenter;
		    _variableReferenceService = variableReferenceService;
			var presenterBindingSource = new BindingSource(this.components);
			presenterBindingSource.Add(presenter);

		    // SelectedPage and CurrentPage are bound both ways, so when the presenter changes its
		    // page, the setter below swaps the control shown in pageContainer.
		    DataBindings.Add(new Binding(BaseViewModel.GetPropertyName(() => SelectedPage), presenterBindingSource, BaseViewModel.GetPropertyName(() => presenter.CurrentPage), false, DataSourceUpdateMode.OnPropertyChanged));

			// Binding для вкладок страницы
			Binding tabBinding = new Binding(BaseViewModel.GetPropertyName(() => tabStrip.SelectedTab), presenterBindingSource, BaseViewModel.GetPropertyName(() => presenter.CurrentPage), true, DataSourceUpdateMode.OnPropertyChanged);
			// Format finds the tab whose Param is the very page object the presenter holds, and
			// gives null when no tab matches.
			tabBinding.Format += (sender, args) => args.Value = tabStrip.Tabs.Cast<NTab>().FirstOrDefault(item => args.Value == item.Param);
			// Parse turns the tab the user picked back into the page stored in its Param, which
			// then goes to CurrentPage.
			tabBinding.Parse += (sender, args) => args.Value = ((NTab)args.Value).Param as IVariablesTablePage;
			tabStrip.DataBindings.Add(tabBinding);

			Binding tabIndexBinding = new Binding(BaseViewModel.GetPropertyName(() => tabStrip.SelectedIndex), presenterBindingSource, BaseViewModel.GetPropertyName(() => presenter.CurrentPage), false, DataSourceUpdateMode.OnPropertyChanged);
			// The index comes from the page's position in Pages, so it matches only while tabs are
			// added in Pages order. A null or unknown page yields -1, which leaves no tab
			// selected.
			tabIndexBinding.Format += (sender, args) => args.Value = presenter.Pages.IndexOf(args.Value as IVariablesTablePage);
			tabStrip.DataBindings.Add(tabIndexBinding);

			// Binding заголовка формы
			Binding ownerBinding = new Binding(BaseViewModel.GetPropertyName(() => Text), presenterBindingSource, BaseViewModel.GetPropertyName(() => presenter.CurrentPage), false, DataSourceUpdateMode.OnPropertyChanged);
            // The title comes from the page; the resource string is used when CurrentPage is not a
            // page, for example null.
            ownerBinding.Format += (sender, args) => args.Value = args.Value as IVariablesTablePage != null ? ((IVariablesTablePage)args.Value).GetTitleOwnerWindow() : Properties.Resources.VariableManagerString;
            DataBindings.Add(ownerBinding);


            // Bindings для входного фильтра
            clearFilterButton.DataBindings.Add("Enabled", presenterBindingSource, "CanClearFilter", false, DataSourceUpdateMode.OnPropertyChanged);
            flowLayoutPanel1.DataBindings.Add("Visible",presenterBindingSource, "FilterVisible", false, DataSourceUpdateMode.OnPropertyChanged);
            filterTextBox.DataBindings.Add("Text", presenterBindingSource, "FilterText", false, DataSourceUpdateMode.OnPropertyChanged);

            // One tab per presenter page, in Pages order; Param keeps the page for the tab
            // bindings above.
            tabStrip.Tabs.AddRange(_presenter.Pages.Select(item =>
             {
                 var tabPage = new NTab
                 {
                     Text = item.Title,
                     Param = item
                 };

                 ((Control) item).Dock = DockStyle.Fill;
                 // Enter inside a page closes the window with OK only if that page's OnOk agrees.
                 item.EnterPressed += (sender, args) => OnPageOk((IVariablesTablePage) sender);
                 item.ContextMenuShow += OnContextMenuShow;

                 return tabPage;
             }).ToArray());

            // К контейнеру добавили контрол, надо сразу дать на него фокус
            pageContainer.ControlAdded += (sender, args) => args.Control.Focus();

            // Closing is cancelled whenever the presenter reports that the manager cannot close
            // yet.
            Closing += (sender, args) => args.Cancel = !presenter.CanCloseManager();

            // The context menu is created only on first use, so it may still be null here.
            Disposed += (a, b) => _contextMenu?.Dispose();

            Load += OnLoad;
        }

	    private void OnLoad(object o, EventArgs eventArgs)
		{
		    try
		    {
		        // A failure here does not stop the form from loading; its message is only shown to
		        // the user.
		        _presenter.InitializeCurrentPage();
			}
		    catch (Exception exception)
		    {
		        PostExclamationMessage(this, exception.Message);
		    }
		}

        [Bindable(true, BindingDirection.TwoWay)]
        public Control SelectedPage
	    {
            // Returns the first hosted control that is a page, or null when the container holds
            // none.
            get { return (Control)pageContainer.Controls.OfType<IVariablesTablePage>().FirstOrDefault(); }
		    set
		    {
		        var controls = pageContainer.Controls;

		        // If the page is already hosted, nothing happens, so OnActivated is not called
		        // again and focus is not reset.
		        if (controls.IndexOf(value) >= 0)
		            return;

		        controls.Clear();
		        controls.Add(value);
				(value as IVariablesTablePage)?.OnActivated();
			}
		}

		private static void PostExclamationMessage(IWin32Window owner, string message)
		{
			// Posting to the UI synchronization context shows the box after the current handler,
			// such as Load, has returned.
			SynchronizationContext.Current.Post(_ => MessageBoxEx.Show(owner, message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation),null);
		}

        private void OnOkClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

        private void OnPageOk(IVariablesTablePage page)
        {
            // If the page rejects OK, the window stays open.
            if (!page.OnOk())
                return;

            DialogResult = DialogResult.OK;
            Close();
        }

        private void OnContextMenuShow(object sender, ActionEventArgs<IVariableDescriptor> e)
        {
            // Variables without a name get no context menu.
            if (string.IsNullOrEmpty(e.Value.NameVariable))
                return;

            if (_contextMenu == null)
                _contextMenu = new NContextMenu();

            // The commands are rebuilt on each show so they do not pile up: the references command
            // comes first, then the page's own commands.
            _contextMenu.Commands.Clear();
		    _contextMenu.Commands.Add(ManagerVariablesContextCommandFactory.GetVariableReferencesCommand(e.Value, this, _variableReferenceService));
			_contextMenu.Commands.AddRange(((IVariablesTablePage)sender).GetContextMenuCommands());

			_contextMenu.Show(sender,Cursor.Position);
        }

        private void OnClearFilterButtonClick(object sender, EventArgs e)
        {
            _presenter.ClearFilter();
        }
    }
}

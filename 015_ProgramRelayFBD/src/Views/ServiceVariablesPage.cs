/*
 * Shows service variables in a two-column tree list with a description label below, and keeps the
 * tree's selection in step with a presenter through WinForms data binding. The presenter-taking
 * constructor fills the tree from the presenter's nodes, then binds SelectedVariable and
 * LabelDescription to the presenter's SelectedVariableDescription and Description. A selection
 * made in the tree goes through the SelectedVariable setter. That setter raises
 * SelectedVariableChanged, which the binding uses to write the value back to the presenter.
 * ContainsVariable selects a variable by going the other way, writing to the presenter first.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Views
{
    public partial class ServiceVariablesPage : UserControl, ITableVariablesPage
    {
        private readonly ServiceVariablesPresenter _presenter;

        public event EventHandler EnterPressed;
        public event EventHandler<ActionEventArgs<IVariableDescriptor>> VariableRemoving;
        public event EventHandler<ActionEventArgs<IVariableDescriptor>> ContextMenuShow;
        public event EventHandler SelectedVariableChanged;

        public ServiceVariablesPage()
        {
            InitializeComponent();

            nTreeList1.Columns.AddRange(new[]
                {
                    new NTreeListColumn {Header = {Text = Resources.String170}},
                    new NTreeListColumn {Header = {Text = Resources.String195}}
                });
        }

        /// <summary>
        /// Chaining to this() adds the two columns before GetTreeNodes is handed them, so the
        /// presenter's nodes are built against existing columns.
        /// </summary>
        internal ServiceVariablesPage(ServiceVariablesPresenter presenter): this()
        {
            _presenter = presenter;

            // The designer leaves components null, so it is created here; the BindingSource
            // registered with it is released by Dispose.
            components = new Container();
            nTreeList1.NotesStyle = TreeListNodeNotesStyle.Boxed;
            nTreeList1.Nodes.AddRange(_presenter.GetTreeNodes(nTreeList1.Columns.ToArray()).ToArray());
            nTreeList1.SelectionMode = ItemSelectionMode.One;

            BindingSource bindingSource = new BindingSource(components) { _presenter };
            // OnPropertyChanged with the SelectedVariableChanged event makes this two-way: tree
            // selections flow to the presenter, presenter changes flow to the tree.
            DataBindings.Add(
                nameof(SelectedVariable),
                bindingSource,
                nameof(_presenter.SelectedVariableDescription),
                false,
                DataSourceUpdateMode.OnPropertyChanged);
            DataBindings.Add(
                nameof(LabelDescription),
                bindingSource,
                nameof(_presenter.Description),
                false,
                DataSourceUpdateMode.OnPropertyChanged);

            nTreeList1.ItemNotify += OnTreeListItemNotify;
        }

        private void OnTreeListItemNotify(object sender, NLightUIItemNotifyData data)
        {
            // Any node whose Tag is not a decorator becomes null here.
            if ((NTreeListItemNotifyCode) data.NotifyCode == NTreeListItemNotifyCode.SelectionChanged)
                SelectedVariable = ((NTreeNode) data.Sender).Tag as VariableInfoBaseDecorator;
        }
        [Bindable(true, BindingDirection.TwoWay)]
        public VariableInfoBaseDecorator SelectedVariable
        {
            get
            {
                // The getter never returns null, giving EmptyVariableDecorator.Instance when
                // nothing is selected or the Tag is not a decorator.
                NTreeNode node = nTreeList1.SelectedNodes.FirstOrDefault();
                if (node == null)
                    return EmptyVariableDecorator.Instance;

                return node.Tag as VariableInfoBaseDecorator ?? EmptyVariableDecorator.Instance;
            }
            set
            {
                // Matching is by reference, so value must be the exact instance stored in a node's
                // Tag; an equal copy selects nothing.
                NTreeNode nodeToSelect =
                    nTreeList1.Nodes.GetAllTreeNodes().FirstOrDefault(item => ReferenceEquals(item.Tag, value));
                if (nodeToSelect != null && !nodeToSelect.Selected)
                    nodeToSelect.Selected = true;

                // Raised even when no node matched or the node was already selected.
                SelectedVariableChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [Bindable(true, BindingDirection.OneWay)]
        public string LabelDescription
        {
            get { return labelDescription.Item.Text; }
            set
            {
                // Skips reassigning when the text is unchanged under a current-culture comparison.
                if(String.Equals(labelDescription.Item.Text, value, StringComparison.CurrentCulture))
                    return;

                labelDescription.Item.Text = value;
            }
        }

        public bool ContainsVariable(BaseVariableInfo variableInfo)
        {
            if (variableInfo == null)
                return false;

            // Uses Equals rather than reference identity, so any variable equal to a presenter
            // entry counts. A match also becomes the presenter's selection, which the binding
            // carries into the tree.
            var selectedItem =
                _presenter.GetServiceVariableDecorators()
                    .FirstOrDefault(item => Equals(item.InfoVariable, variableInfo));

            if (selectedItem != null)
            {
                _presenter.SelectedVariableDescription = selectedItem;
                return true;
            }

            return false;
        }

        public VariableInfoBaseDecorator SelectedVariableDecorator => _presenter.SelectedVariableDescription;

        public NCommand[] GetContextMenuCommands()
        {
            return new NCommand[0];
        }

        public string GetTitleOwnerWindow()
        {
            return Resources.String548;
        }

        public string GetTabTitle()
        {
            return Resources.String655;
        }

        /// <summary>
        /// This page has no grid, so callers get null.
        /// </summary>
        public DataGridView GetDataGrid()
        {
            return null;
        }

        public bool OnClosing()
        {
            return true;
        }

        public bool OnOk()
        {
            return true;
        }

        public bool IsErrorsExists()
        {
            return false;
        }
    }
}

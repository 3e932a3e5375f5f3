/*
 * Builds the variables panel from WinForms and Nevron controls. A filter row (a text box plus a
 * clear button) sits at the top, and a horizontal split fills the rest, with the variables tree
 * above and the references tree below under a title label. All state lives in the presenter. The
 * filter text, the clear button's enabled state and the title are bound to presenter properties,
 * and double clicks and clear clicks go straight to presenter methods. The constructor hands the
 * view to the presenter last, which then reaches the two trees and the selected variable nodes
 * through this view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.Vizualization;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableListPanel;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views
{
    /// <summary>
    /// Content of the variables panel: a filter line over the variables tree, and below it the
    /// references of the selected variable under their title.
    /// </summary>
    internal sealed class VariablesListView : UserControl, IVariablesListView
    {
        private readonly VariablesListPresenter _presenter;
        private readonly TreeViewDragDrop _variablesView;
        private readonly NTreeView _referencesView;

        public VariablesListView(VariablesListPresenter presenter)
        {
            // A null presenter throws here, before any control or binding is created.
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));

            // Several variables can be selected at once, and drag-drop is on in both the internal
            // and the external mode of the Nevron tree.
            _variablesView = new TreeViewDragDrop
            {
                Dock = DockStyle.Fill,
                SelectionMode = ItemSelectionMode.MultiSelection,
                ItemDragDropMode = ItemDragDropMode.Internal | ItemDragDropMode.External
            };
            _referencesView = new NTreeView { Dock = DockStyle.Fill, ShowLines = false, ShowRootLines = false };
            // A double click on a reference scrolls the scheme to the element that uses the variable.
            _referencesView.NodeMouseDoubleClick += (_, args) => _presenter.ScrollToReference(args.Node);

            var filterBox = new TextBox { Dock = DockStyle.Fill };
            var clearFilterButton = new Button { Dock = DockStyle.Right, Width = 24, Image = Resources.Delete_16 };
            new ToolTip().SetToolTip(clearFilterButton, Resources.ClearFilterVariablesButtonTooltip);
            clearFilterButton.Click += (_, _) => _presenter.ClearFilter();
            // The panel height follows the text box's preferred height, so the row is exactly one
            // text line tall.
            var filterPanel = new Panel { Dock = DockStyle.Top, Height = filterBox.PreferredHeight };
            filterPanel.Controls.Add(filterBox);
            // WinForms docks the last added control first: the right-docked button takes its edge,
            // and the fill-docked text box gets the remaining width.
            filterPanel.Controls.Add(clearFilterButton);

            var referencesTitle = new Label { Dock = DockStyle.Top, AutoEllipsis = true };
            var split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            split.Panel1.Controls.Add(_variablesView);
            split.Panel2.Controls.Add(_referencesView);
            // The title is added after the references tree so it docks to the top first; the tree
            // then fills the space below it.
            split.Panel2.Controls.Add(referencesTitle);
            Controls.Add(split);
            // The filter panel is added last for the same docking reason: it claims the top strip,
            // and the split fills what is left.
            Controls.Add(filterPanel);

            // Every keystroke writes FilterValue, not only focus loss. Formatting is on, and a
            // null FilterValue shows as an empty box.
            filterBox.DataBindings.Add(nameof(TextBox.Text), _presenter, nameof(VariablesListPresenter.FilterValue), true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
            clearFilterButton.DataBindings.Add(nameof(Button.Enabled), _presenter, nameof(VariablesListPresenter.CanClearFilter));
            referencesTitle.DataBindings.Add(nameof(Label.Text), _presenter, nameof(VariablesListPresenter.ReferencesTitle));
            this.ReadBindingsOnPropertyChanged(_presenter);

            // The presenter gets the view only after the trees and bindings exist, so anything it
            // does with the view finds them built.
            _presenter.View = this;
        }

        public TreeViewDragDrop VariablesView => _variablesView;

        public NTreeView RefencesView => _referencesView;

        /// <summary>
        /// Only nodes whose Tag is a BaseVariableInfo count. Other selected nodes are dropped, and
        /// each call builds a new list.
        /// </summary>
        public List<NTreeNode> GetSelectedVariableNodes() =>
            _variablesView.SelectedNodes.Where(node => node.Tag is BaseVariableInfo).ToList();
    }
}

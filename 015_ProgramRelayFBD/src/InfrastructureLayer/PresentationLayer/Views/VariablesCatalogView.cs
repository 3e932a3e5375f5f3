/*
 * WinForms panel with an orderable tree of variable catalog sections above a property grid that
 * edits the selected section's name. It also exposes a list of catalog commands. The
 * presenter-taking constructor binds the presenter's Root to RootNode, which rebuilds the tree. It
 * binds SelectedCatalogNode to the grid's shown object and visibility, and CanRenameCatalog to the
 * grid's Enabled state. Tree selection, context-menu requests, reordering and external drops flow
 * back to the presenter. UpdateCommandsStatus refreshes each command's checked state, image, text
 * and enabled state from the presenter and the current tree selection. The parameterless
 * constructor only builds the controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Managers;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views
{
    public class VariablesCatalogView : UserControl, IVariablesCatalogCommandPage
    {
        private readonly VariablesCatalogPresenter _presenter;
        private NTreeNode? _rootNode;

        private List<NCommand> _commands;
        private readonly NCommand _viewAllModeCommand;
        private readonly NCommand _addNewCatalogCommand;
        private readonly NCommand _duplicateCatalogCommand;
        private readonly NCommand _deleteCatalogCommand;

        private IContainer components;
        private TreeViewOrderable<VariableCatalogSection> treeView;
        private SplitContainer splitContainer1;
        private System.Windows.Forms.PropertyGrid propertyGrid;

        [Bindable(true, BindingDirection.TwoWay)]
        public NTreeNode? RootNode
        {
            get => _rootNode;
            set
            {
                // Assigning the same root again is ignored, so a repeated binding update does not
                // clear the selection and rebuild the tree.
                if (ReferenceEquals(_rootNode, value))
                {
                    return;
                }
                _rootNode = value;
                SetupRootNode();
            }
        }

        public VariablesCatalogView()
        {
            InitializeComponent();
        }

        internal VariablesCatalogView(VariablesCatalogPresenter presenter) : this()
        {
            _presenter = presenter;
            // Created only here; after the parameterless constructor it stays null, which Dispose
            // checks.
            components = new System.ComponentModel.Container();
            var bs = new BindingSource(components)
            {
                presenter
            };
            var rootBinding = new Binding(nameof(RootNode), bs, nameof(_presenter.Root), true, DataSourceUpdateMode.OnPropertyChanged);
            // Any value that is not an NTreeNode reaches RootNode as null, which leaves the tree
            // empty.
            rootBinding.Format += (_, args) => args.Value = args.Value as NTreeNode;
            DataBindings.Add(rootBinding);

            // Never is used because grid edits are not written back through this binding; renames
            // go through PropertyValueChanged below.
            var bindingSelectedNode = new Binding(nameof(System.Windows.Forms.PropertyGrid.SelectedObject), bs,
                nameof(_presenter.SelectedCatalogNode), true, DataSourceUpdateMode.Never);
            bindingSelectedNode.Format += (_, args) =>
            {
                // The grid always receives a fresh NameEditModel, whose Name is null when no node
                // is selected or the node has no bound section.
                args.Value = new NameEditModel()
                {
                    Name = ((NTreeNode?)args.Value)?.GetDataBoundItem<VariableCatalogSection>()?.Name
                };
            };
            propertyGrid.DataBindings.Add(bindingSelectedNode);
            var bindingVisible = new Binding(nameof(System.Windows.Forms.PropertyGrid.Visible), bs, nameof(_presenter.SelectedCatalogNode), true, DataSourceUpdateMode.OnPropertyChanged);
            // The grid is shown only for a node whose Tag is set; with no selection it is hidden.
            bindingVisible.Format += (_, args) => args.Value = args.Value is NTreeNode node 
                && node.Tag != null;
            propertyGrid.DataBindings.Add(bindingVisible);
            var bindingEnabled = new Binding(nameof(System.Windows.Forms.PropertyGrid.Enabled), bs, nameof(_presenter.CanRenameCatalog), true, DataSourceUpdateMode.OnPropertyChanged);
            propertyGrid.DataBindings.Add(bindingEnabled);
            propertyGrid.PropertyValueChanged += (_, args) =>
            {
                // A null changed value reaches the presenter as a null name.
                _presenter.RenameSelectedSection(args.ChangedItem.Value?.ToString());
            };
            treeView.ItemNotify += (_, args) =>
            {
                // Notifications whose sender is not a tree node are ignored.
                if (args.Sender is not NTreeNode node)
                {
                    return;
                }
                switch (args.NotifyCode)
                {
                    case 11:
                        _presenter.SelectedCatalogNode = node;
                        break;
                    case 17:
                        // The context menu is offered only while the tree is enabled, which
                        // SetupRootNode copies from the root node.
                        if (treeView.Enabled)
                        {
                            _presenter.ShowContextMenu(node);
                        }
                        break;
                }
            };
            treeView.OnChangeBoundItemIndex += (source, ix1, ix2) =>
            {
                _presenter.ChangeCatalogSectionIndex(source, ix1, ix2);
            };
            // The drag payload is cast to Guid and throws for any other type.
            treeView.OnExternalDragDrop+= (obj, node) =>
            {
                _presenter.ChangeVariableLinkSection(node.GetDataBoundItem<VariableCatalogSection>(), 
                    (Guid)obj);
            };
            AllowDrop = true;
            // The command only flips the presenter flag; its look is refreshed in
            // UpdateCommandsStatus.
            _viewAllModeCommand =
                ManagerVariablesCommandFactory.GetVariableCatalogViewAllModeCommand(
                    () => _presenter.ViewAllEnabled = !_presenter.ViewAllEnabled);
            // The selection is read through the GetSelectedNode delegate each time a command uses
            // it, not captured here.
            _addNewCatalogCommand =
                ManagerVariablesCommandFactory.GetAddVariableCatalogSectionCommand(GetSelectedNode, _presenter, false, true);
            _duplicateCatalogCommand =
                ManagerVariablesCommandFactory.GetDuplicateVariableCatalogSectionCommand(GetSelectedNode, _presenter);
            _deleteCatalogCommand =
                ManagerVariablesCommandFactory.GetDeleteVariableCatalogSectionCommand(GetSelectedNode, _presenter, false, true);
            // The order of this list is the order exposed through VariablesCommands.
            _commands = new List<NCommand>()
            {
                _viewAllModeCommand,
                ManagerVariablesCommandFactory.GetVariableCatalogTreeExpandCommand(treeView),
                ManagerVariablesCommandFactory.GetVariableCatalogTreeCollapseCommand(treeView),
                _addNewCatalogCommand,
                _duplicateCatalogCommand,
                _deleteCatalogCommand,
            };
        }
        private void SetupRootNode()
        {
            // Old nodes and selection are removed first; with a null root the tree stays empty and
            // its Enabled state is left as it was.
            treeView.ClearSelection();
            treeView.ClearAllNodes();
            if (_rootNode == null)
            {
                return;
            }
            treeView.Nodes.Add(_rootNode);
            treeView.Enabled = _rootNode.Enabled;
            // Selects the root when no node in the tree is selected.
            if (treeView.SelectedNodes.Length == 0)
            {
                _rootNode.Selected = true;
            }
            if (!_rootNode.IsExpanded)
            {
                treeView.Expand(0, false);
            }
        }

        private NTreeNode? GetSelectedNode()
        {
            // Returns the first selected node, or null when none is selected.
            return treeView.SelectedNodes.FirstOrDefault();
        }

        IEnumerable<NCommand> IVariablesCatalogCommandPage.VariablesCommands => _commands;

        void IVariablesCatalogCommandPage.UpdateCommandsStatus(CommandCollection collection)
        {
            _viewAllModeCommand.Checked = _presenter.ViewAllEnabled;
            _viewAllModeCommand.Properties.ImageInfo.Image = _presenter.ViewAllEnabled 
                ? Resources.VariableCatalog_Eye_16 : Resources.VariableCatalog_Eye_Close_16;
            _viewAllModeCommand.Properties.Text = _presenter.ViewAllEnabled
                ? Resources.VariableCatalog_ViewModeOn
                : Resources.VariableCatalog_ViewModeOff;
            var selectedNode = GetSelectedNode();
            var selectedSection = selectedNode.GetDataBoundItem<VariableCatalogSection>();
            // Add is allowed with no selection or at a depth below 3; for example a node at depth
            // 2 allows it and one at depth 3 does not.
            _addNewCatalogCommand.Enabled = (selectedNode == null || selectedNode.Depth < 3) 
                && CanWorkWithCatalogs();
            _duplicateCatalogCommand.Enabled = selectedSection != null && CanWorkWithCatalogs();
            // Whether the section can be deleted is decided by the presenter, then also gated by
            // the page mode.
            _deleteCatalogCommand.Enabled = _presenter.CanCatalogSectionBeDeleted(selectedSection) 
                && CanWorkWithCatalogs();
            // Every catalog edit is blocked while the current page only selects a variable. With no
            // current page, edits are allowed.
            bool CanWorkWithCatalogs()
            {
                var page = _presenter.CurrentPage;
                return page == null || page.PageMode != DomainLayer.VariablePageMode.SelectOnly;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Components is null when the parameterless constructor was used.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            treeView = new TreeViewOrderable<VariableCatalogSection>();
            splitContainer1 = new SplitContainer();
            propertyGrid = new System.Windows.Forms.PropertyGrid();
            ((ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            SuspendLayout();
            // 
            // treeView
            // 
            treeView.AllowDragDropClone = false;
            treeView.AllowDrop = true;
            treeView.Dock = DockStyle.Fill;
            treeView.ExpandNodeOnDragOver = false;
            treeView.ItemDragDropMode = (ItemDragDropMode)3;
            treeView.Location = new System.Drawing.Point(0, 0);
            treeView.Name = "treeView";
            treeView.Size = new System.Drawing.Size(250, 350);
            treeView.TabIndex = 1;
            treeView.TrackPressedState = true;
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.IsSplitterFixed = true;
            splitContainer1.Location = new System.Drawing.Point(0, 0);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            splitContainer1.Panel1.Controls.Add(treeView);
            splitContainer1.Panel2.Controls.Add(propertyGrid);
            splitContainer1.Size = new System.Drawing.Size(250, 400);
            splitContainer1.SplitterDistance = 350;
            splitContainer1.TabIndex = 2;
            // 
            // propertyGrid
            // 
            propertyGrid.Dock = DockStyle.Fill;
            propertyGrid.HelpVisible = false;
            propertyGrid.Location = new System.Drawing.Point(0, 0);
            propertyGrid.Name = "propertyGrid";
            propertyGrid.PropertySort = PropertySort.NoSort;
            propertyGrid.Size = new System.Drawing.Size(250, 46);
            propertyGrid.TabIndex = 0;
            propertyGrid.ToolbarVisible = false;
            // 
            // VariablesCatalogView
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(splitContainer1);
            Name = "VariablesCatalogView";
            Size = new System.Drawing.Size(250, 400);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            ResumeLayout(false);
        }

        internal class NameEditModel
        {
            private string? _name;
            [MyDisplayName("UpdateName")]
            public string? Name
            {
                get => _name;
                // Backslashes are stripped on every assignment, so "A\B" becomes "AB"; null stays
                // null.
                set => _name = value?.Replace(@"\", string.Empty);
            }
        }
    }
}

/*
 * Drives the usages panel. It turns usage data into a tree of nodes, attaches context menus, and
 * runs the command stored in a node's Tag when the user opens that node. ShowUsagesPanel sets the
 * title, shows the panel through IShowUsagesPanel and fills the tree. RefreshUsagesPanel, which F5
 * also triggers, rebuilds the tree from the refresh command. Opening a usage that no longer exists
 * wraps its node text in strike tags and sets the status line; a later successful open removes the
 * tags. Title and status changes raise PropertyChanged only when the text actually differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Properties;
using MVP;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel
{
    public sealed class UsagesPanelPresenter : BaseViewModel, IUsagesPanelPresenter, ProgramRelayFBD.ApplicationLayer.SchemeEditor.IUsagesPanelPresenter
    {
        internal const string UsagesDockPanelName = "Usages";

        private readonly IFormView _mainView;
        private readonly IShowUsagesPanel _showUsagesPanel;
        private readonly IShowingMessage _showMessage;
        private readonly IContextMenuCommandFactory _contextMenuCommandFactory;
        private string _statusLineText;
        private string _panelTitle;
        private readonly IRefreshUsagesCommand _refreshUsagesCommand;

        public NTreeNode SelectedTreeNode { get; set; }

        public string PanelTitle
        {
            get => _panelTitle;
            set
            {
                // The culture-aware comparison skips redundant PropertyChanged notifications when
                // the same title is assigned again.
                if (string.Equals(value, _panelTitle, StringComparison.CurrentCulture))
                {
                    return;
                }
                _panelTitle = value;
                OnPropertyChanged();
            }
        }

        public string StatusLineText
        {
            // An unset status reads as an empty string, so bindings never receive null.
            get => _statusLineText ?? string.Empty;
            set
            {
                if (string.Equals(value, _statusLineText, StringComparison.CurrentCulture))
                {
                    return;
                }
                _statusLineText = value;
                OnPropertyChanged();
            }
        }

        public NTreeNodeCollection TreeNodeCollection { get; set; } = new NTreeNodeCollection();

        public UsagesPanelPresenter(IFormView mainView, IShowUsagesPanel showUsagesPanel, IRefreshUsagesCommand refreshUsagesCommand, IShowingMessage showMessage, IContextMenuCommandFactory contextMenuCommandFactory)
        {
            _mainView = mainView;
            _showUsagesPanel = showUsagesPanel;
            _refreshUsagesCommand = refreshUsagesCommand;
            _showMessage = showMessage;
            _contextMenuCommandFactory = contextMenuCommandFactory;
        }

        public void ShowUsagesPanel(string title, IEnumerable<UsageData> usages)
        {
            PanelTitle = title;
            _showUsagesPanel.Show(this, _mainView);
            UpdateTree(usages);
        }

        public void DoubleClickByTreeNode(NLightUIItem treeNode)
        {
            ExecuteTreeNodeCommand(treeNode);
        }

        /// <summary>
        /// KeyData includes modifiers, so only a bare Enter or F5 matches. Enter does nothing when
        /// no node is selected, and other keys are ignored.
        /// </summary>
        public void HandleKeyPress(KeyEventArgs args)
        {
            switch (args.KeyData)
            {
                case Keys.Enter:
                {
                    if (SelectedTreeNode != null)
                    {
                        ExecuteTreeNodeCommand(SelectedTreeNode);
                    }
                    break;
                }

                case Keys.F5:
                {
                    RefreshUsagesPanel();
                    break;
                }
            }
        }

        public void RefreshUsagesPanel()
        {
            // Queries the usages again through the refresh command, then clears the status line so
            // no stale missing-usage message remains.
            UpdateTree(_refreshUsagesCommand.Execute(this));
            StatusLineText = string.Empty;
        }

        private void UpdateTree(IEnumerable<UsageData> usages)
        {
            // The factory returns only root nodes, and the children hang below them.
            var nodes = UsagesPanelTreeNodesFactory.FromUsages(usages);
            FillTreeNodesWithContextMenu(nodes);

            // Clearing first and then adding replaces the whole tree, which drops the old nodes
            // along with their strike marks.
            TreeNodeCollection.Clear();
            TreeNodeCollection.AddRange(nodes.ToArray());

            foreach (var node in nodes)
            {
                node.Expand();
            }
        }

        /// <summary>
        /// Root nodes get a menu with only the refresh command. Every nested node gets go-to-usage
        /// plus refresh. A single refresh command instance is shared by all the menus.
        /// </summary>
        private void FillTreeNodesWithContextMenu(IEnumerable<NTreeNode> nodes)
        {
            var refreshUsages = _contextMenuCommandFactory.CreateRefreshUsagesPanelCommand(this);

            var nodesList = nodes.ToList();
            foreach (var rootNode in nodesList.Where(node => node.Parent == null))
            {
                var menu = new NContextMenu();
                menu.Commands.Add(refreshUsages);
                rootNode.ContextMenu = menu;
            }

            // The Parent filter keeps root nodes out of this loop; they already received their
            // menu above.
            foreach (var leaf in nodesList.GetAllTreeNodes().Where(node => node.Parent != null))
            {
                var goToUsageCommand = _contextMenuCommandFactory.CreateGoToUsageCommand(ExecuteTreeNodeCommand, leaf);
                var menu = new NContextMenu();
                menu.Commands.AddRange(new NCommand[]{ goToUsageCommand, refreshUsages });
                leaf.ContextMenu = menu;
            }
        }

        /// <summary>
        /// Runs the ICommand held in the node's Tag. A node without one runs nothing but still
        /// updates the status line and strike marks.
        /// </summary>
        private void ExecuteTreeNodeCommand(NLightUIItem treeNode)
        {
            try
            {
                (treeNode.Tag as ICommand)?.Execute();
                // The missing-usage message shows only while every node in the tree is struck
                // through; a single live node clears it.
                StatusLineText = TreeNodeCollection.GetAllTreeNodes()
                    .Any(item => IsNotStrike(item.Text))
                    ? string.Empty
                    : Resources.UsageNotExist;
                // A successful run shows the usage exists again, so this node's strike tags are
                // removed.
                if (!IsNotStrike(treeNode.Text))
                {
                    treeNode.Text = RemoveStrike(treeNode.Text);
                }
            }
            catch (UsageNotExistException)
            {
                // Marks the node only if it is not already struck, so the tags are not doubled.
                if (IsNotStrike(treeNode.Text))
                {
                    treeNode.Text = "<strike>" + treeNode.Text + "</strike>";
                    StatusLineText = Resources.UsageNotExist;
                }
            }
            catch (Exception exception)
            {
                // Any other failure is shown as an error with details, and the node text is left
                // unchanged.
                _showMessage.ShowErrorMessageWithDetails(exception, null);
            }
        }

        private static bool IsNotStrike(string text)
        {
            return text.IndexOf("<strike>", StringComparison.InvariantCulture) < 0;
        }

        private static string RemoveStrike(string text)
        {
            // Removes both <strike> and </strike>, because the pattern allows zero or more
            // slashes.
            return Regex.Replace(text, "</*strike>", string.Empty);
        }
    }
}

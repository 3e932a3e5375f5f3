/*
 * Shows the variables of a set of variable managers as a tree and lists the document references of
 * the selected variable. The View must be assigned before SetManagers. SetManagers tears down
 * earlier nodes and subscriptions, then builds one descriptor and one tree node per variable, both
 * keyed by UniqueId. Manager add and remove events keep those two dictionaries in step. Selecting
 * a node subscribes to that variable's ReferencesChanged so the references list rebuilds itself.
 * The text filter controls which nodes are shown, and Dispose releases descriptors, nodes and
 * manager subscriptions.
 */
namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    using ProgramRelayFBD.DomainLayer.Interfaces;
    using ProgramRelayFBD.Helper;
    using ProgramRelayFBD.Properties;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Nevron.GraphicsCore;
    using Nevron.UI.WinForm.Controls;
    using Jalmenex.ProgrammableRelay;

    using MVP;

    internal class VariablesListPresenter : BaseViewModel, IDisposable
    {
        /// <summary>
        /// The setter ignores nodes whose Tag is not a BaseVariableInfo and leaves the current
        /// selection unchanged.
        /// </summary>
        public NTreeNode SelectedNode
        {
            get
            {
                return _selectedNode;
            }

            set
            {
                var info = value.Tag as BaseVariableInfo;
                if (info == null) return;
                
                // This unsubscribes from the previous variable first, so its reference changes
                // stop rebuilding the list once another node is selected.
                UnregisterCurrentVariable();
                
                _selectedNode = value;

                _view.RefencesView.Nodes.Clear();
                _view.RefencesView.Nodes.AddRange(
                    GetReferences(info)
                    .Select(CreateReference)
                    .ToArray());
                info.ReferencesChanged += OnReferencesChanged;
                ReferencesTitle = string.Format(Resources.VariableReferencesListTitle, _selectedNode?.Text ?? "");
                FireNodesCountChanged();
            }
        }

        /// <summary>
        /// Reads the variable from the selected node's Tag, so it must run before _selectedNode is
        /// replaced or cleared.
        /// </summary>
        private void UnregisterCurrentVariable()
        {
            var info = _selectedNode?.Tag as BaseVariableInfo;
            if (info != null) info.ReferencesChanged -= OnReferencesChanged;
        }

        /// <summary>
        /// Only nodes built by CreateReference carry a VariableReferenceFromDocument Tag. Other
        /// nodes and null are ignored.
        /// </summary>
        public void ScrollToReference(TreeNode node)
        {
            var treeNode = node?.Tag as VariableReferenceFromDocument;
            if (treeNode != null)
                _focusFacade.ScrollToElement(treeNode.Element);
        }

        /// <summary>
        /// Setting the value re-filters the tree at once, so the View must already be assigned. A
        /// null or empty value disables clearing.
        /// </summary>
        public string FilterValue
        {
            get { return _filterValue; }
            set
            {
                _filterValue = value;
                _canClearFilter = !string.IsNullOrEmpty(value);
                FilterNodes();
                OnPropertyChanged(nameof(CanClearFilter));
            }
        }

        public bool CanClearFilter => _canClearFilter;

        public void ClearFilter()
        {
            FilterValue = string.Empty;
        }

        public event EventHandler NodesCountChanged;

        public string ReferencesTitle
        {
            get
            {
                return _referencesTitle;
            }
            private set
            {
                _referencesTitle = value;
                OnPropertyChanged(nameof(ReferencesTitle));
            }
        }

        /// <summary>
        /// The view can be assigned only once; a second assignment throws. Tree notifications such
        /// as selection, tooltip and context menu are routed to OnVariablesViewItemNotify.
        /// </summary>
        public IVariablesListView View
        {
            get
            {
                return _view;
            }

            set
            {
                if (_view != null)
                {
                    throw new InvalidOperationException(nameof(_view));
                }
                
                _view = value ?? throw new ArgumentNullException(nameof(IVariablesListView));
                _view.VariablesView.ItemNotify += OnVariablesViewItemNotify;
            }
        }

        /// <summary>
        /// editVariable is not null-checked. It is only handed to the context menu tool when a menu
        /// is shown.
        /// </summary>
        public VariablesListPresenter(IScrollToElementFacade focusFacade, ISelectVariableService editVariable)
        {
            _focusFacade = focusFacade ?? throw new ArgumentNullException(nameof(focusFacade));
            _editVariable = editVariable;
            _variables = new Dictionary<Guid, CommonVariableDescriptor>();
            _nodes = new Dictionary<Guid, NTreeNode>();
            _contextMenuTool = new VariableListContextMenuTool();
        }

        /// <summary>
        /// DisposeTreeResources runs while _managers still holds the previous list. This removes
        /// the old event subscriptions before the list is replaced. The selection and the
        /// references list are reset as well.
        /// </summary>
        internal void SetManagers(IEnumerable<IVariableManager> managers)
        {
            if (_view == null)
            {
                throw new InvalidOperationException(nameof(_view));
            }
            
            _selectedNode = null;

            DisposeTreeResources();
            _view.VariablesView.Nodes?.Clear();
            _view.RefencesView.Nodes?.Clear();
            FireNodesCountChanged();
            ReferencesTitle = string.Format(Resources.VariableReferencesListTitle, string.Empty);

            // This copies the managers into a list, so later unsubscribing uses the same instances
            // that were subscribed here.
            _managers = managers.ToList();

            foreach (var variableManager in _managers)
            {
                variableManager.VariablesInfoAdded += VariableManagerOnVariablesInfoAdded;
                variableManager.VariableInfoRemoved += VariableManagerOnVariableInfoRemoved;
            }

            // The shared EmptyVariableInfo entry is skipped. If two managers report the same
            // UniqueId, ToDictionary throws.
            _variables = _managers.SelectMany(
                doc => doc.GetVariables()
                .Where(desc => desc != EmptyVariableInfo.Instance)
                .Select(desc => new CommonVariableDescriptor(desc)))
                .ToDictionary(desc => desc.InfoVariable.UniqueId, desc => desc);

            _nodes = _variables.ToDictionary(v => v.Key, v => CreateNode(v.Value));
            // With no filter every node is added; otherwise the current filter is applied.
            if (string.IsNullOrEmpty(_filterValue))
            {
                _view.VariablesView.Nodes.AddRange(_nodes.Values.ToArray());
            }
            else
            {
                FilterNodes();
            }
        }

        /// <summary>
        /// Variables without a node are ignored.
        /// </summary>
        public void UpdateNodeImageByVariable(BaseVariableInfo variableInfo)
        {
            NTreeNode node;
            if (_nodes.TryGetValue(variableInfo.UniqueId, out node))
                node.Image = VariableTypeToImage(variableInfo.TypeVariable);
        }

        /// <summary>
        /// After a rename with a filter active, the node's visibility is re-evaluated. It is added
        /// if missing when the descriptor matches by NameVariable, and removed if present
        /// otherwise.
        /// </summary>
        public void UpdateNodeTextByVariable(BaseVariableInfo variableInfo)
        {
            NTreeNode node;
            if (_nodes.TryGetValue(variableInfo.UniqueId, out node))
            {
                node.Text = variableInfo.NameVariable;
                if (string.IsNullOrEmpty(_filterValue))
                    return;

                CommonVariableDescriptor descriptor;
                // A node without a descriptor means the two dictionaries have drifted apart, so
                // this is treated as an error.
                if (!_variables.TryGetValue(variableInfo.UniqueId, out descriptor))
                    throw new InvalidOperationException();

                var nodeExist = _view.VariablesView.Nodes.Contains(node);
                if (descriptor.FilterByString(_filterValue) && descriptor.FilteredBy.Contains(nameof(BaseVariableInfo.NameVariable)))
                {
                    if (nodeExist)
                        return;

                    _view.VariablesView.Nodes.Add(node);
                    return;
                }

                if (!nodeExist)
                    return;
                
                _view.VariablesView.Nodes.Remove(node);
            }
        }

        /// <summary>
        /// Rebuilds the list from the selected node's variable inside BeginUpdate/EndUpdate, so the
        /// view redraws once rather than per node.
        /// </summary>
        private void OnReferencesChanged(object sender, EventArgs eventArgs)
        {
            _view.RefencesView.BeginUpdate();
            
            _view.RefencesView.Nodes.Clear();
            _view.RefencesView.Nodes.AddRange(
                GetReferences((BaseVariableInfo) _selectedNode.Tag)
                .Select(CreateReference)
                .ToArray());
            
            _view.RefencesView.EndUpdate();
            FireNodesCountChanged();
        }

        private void OnVariablesViewItemNotify(object sender, NLightUIItemNotifyData data)
        {
            switch (data.NotifyCode)
            {
            case NNotifyCode.SelectionChanged:
                SelectedNode = (NTreeNode) data.Sender;
                break;

            // The tooltip is refreshed on request from the variable's Description, replacing the
            // name set in CreateNode.
            case NNotifyCode.GetTooltipInfo:
                var treeNode = (NTreeNode) data.Sender;
                treeNode.TooltipInfo = new Nevron.UI.NTooltipInfo()
                {
                    CaptionText = ((BaseVariableInfo) treeNode.Tag).Description
                };
                
                break;
            
            case NNotifyCode.ShowContextMenu:
                var node = (NTreeNode) data.Sender;
                var variable = (BaseVariableInfo)node.Tag;
                _contextMenuTool.ShowContextMenu(variable, _editVariable);
                // Marking the notification handled stops further default processing of the
                // context-menu request.
                data.Handled = true;   
                break;
            }
        }

        public void ChangeContextMenuToolState(IVariableListContextMenuToolState state)
        {
            _contextMenuTool.ChangeState(state);
        }

        /// <summary>
        /// The descriptor and the node are removed independently, so an id present in only one
        /// dictionary is still cleaned up.
        /// </summary>
        private void VariableManagerOnVariableInfoRemoved(object o, Guid guid)
        {
            if (_variables.ContainsKey(guid))
            {
                var desc = _variables[guid];
                desc.InfoVariable.ReferencesChanged -= OnReferencesChanged;
                desc.Dispose();
                _variables.Remove(guid);
            }
            if (_nodes.ContainsKey(guid))
            {
                var node = _nodes[guid];
                if (_view.VariablesView.Nodes.Contains(node))
                {
                    _view.VariablesView.Nodes.Remove(node);
                }

                // The subscription is dropped and the references list is cleared only when the
                // removed variable is the selected one.
                if ((((BaseVariableInfo)_selectedNode?.Tag)?.UniqueId == guid))
                {
                    UnregisterCurrentVariable();
                    _view.RefencesView.Nodes.Clear();
                }

                node.Dispose();
                _nodes.Remove(guid);
            }
        }

        /// <summary>
        /// Tag holds the BaseVariableInfo itself; the selection, tooltip, context-menu and removal
        /// code cast it back.
        /// </summary>
        private NTreeNode CreateNode(CommonVariableDescriptor desc)
        {
            var node = new NTreeNode();
            node.Text = desc.InfoVariable.NameVariable;
            node.Tag = desc.InfoVariable;
            node.Image = VariableTypeToImage(desc.InfoVariable.TypeVariable);
            // Width 16 with height 16, as set on every node.
            node.ImageSize = new NSize(16, 16);

            node.TooltipInfo = new Nevron.UI.NTooltipInfo()
            {
                CaptionText = desc.InfoVariable.NameVariable
            };
            
            return node;
        }

        /// <summary>
        /// Int, Word and DWord share the integer icon. Any type not listed falls back to the
        /// boolean icon.
        /// </summary>
        private Image VariableTypeToImage(VariableType type)
        {
            switch (type)
            {
            case VariableType.Boolean: return Resources.BooleanVariable_16;
            case VariableType.Int:
            case VariableType.Word:
            case VariableType.DWord: return Resources.IntegerVariable_16;
            case VariableType.Float: return Resources.FloatVariable_16;
            default: return Resources.BooleanVariable_16;
            }
        }

        /// <summary>
        /// Keeping the reference in Tag lets ScrollToReference reach its element later.
        /// </summary>
        private static TreeNode CreateReference(VariableReferenceFromDocument r)
        {
            return new TreeNode(r.GetPath())
            {
                Tag = r,
                ForeColor = Color.FromArgb(0, 0, 238)
            };
        }

        /// <summary>
        /// Each added id is looked up in every manager. Results that are not BaseVariableInfo, such
        /// as null, are dropped by OfType.
        /// </summary>
        private void VariableManagerOnVariablesInfoAdded(object o, IEnumerable<Guid> enumerable)
        {
            var descriptors = enumerable
                .SelectMany(en => _managers
                .Select( man => man.GetVariableDescriptor(en))
                .OfType<BaseVariableInfo>()
                .Select(desc => new CommonVariableDescriptor(desc)));

            foreach(var desc in descriptors)
            {
                var uniqueId = desc.InfoVariable.UniqueId;
                // Indexer assignment overwrites an existing entry for the same id instead of
                // throwing, as ToDictionary would.
                _variables[uniqueId] = desc;
                var node = CreateNode(desc);
                _nodes[uniqueId] = node;
                // && binds tighter than ||, so the node is shown when there is no filter, or when
                // the descriptor matches and matched by NameVariable.
                if (string.IsNullOrEmpty(_filterValue) || desc.FilterByString(_filterValue) && desc.FilteredBy.Contains(nameof(BaseVariableInfo.NameVariable)))
                    _view.VariablesView.Nodes.Add(node);
            }
        }

        private static IEnumerable<VariableReferenceFromDocument> GetReferences(BaseVariableInfo variable)
        {
            // Only references that come from a document are listed; other reference kinds are
            // filtered out.
            return variable.GetReferences().OfType<VariableReferenceFromDocument>();
        }

        /// <summary>
        /// The tree is suspended while it is cleared and refilled, then resumed and invalidated for
        /// one repaint. A matching descriptor with an empty FilteredBy is shown too, not only one
        /// matched by name.
        /// </summary>
        private void FilterNodes()
        {
            _view.VariablesView.Suspend();
            _view.VariablesView.Nodes.Clear();
            var nodes = _variables.Values
                .Where(v => v.FilterByString(_filterValue))
                .Where(v => !v.FilteredBy.Any() || v.FilteredBy.Any(f => f.Equals(nameof(BaseVariableInfo.NameVariable))))
                .Select(v => _nodes[v.InfoVariable.UniqueId])
                .ToArray();

            _view.VariablesView.Nodes.AddRange(nodes);
            _view.VariablesView.Resume();
            _view.VariablesView.Invalidate();
        }

        private void FireNodesCountChanged()
        {
            NodesCountChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            DisposeTreeResources();
        }

        /// <summary>
        /// ReferencesChanged is removed from every variable, which also covers the currently
        /// selected one. Manager subscriptions are removed using the current _managers list.
        /// </summary>
        private void DisposeTreeResources()
        {
            foreach (var variable in _variables.Values)
            {
                variable.InfoVariable.ReferencesChanged -= OnReferencesChanged;
                variable.Dispose();
            }

            foreach (var variableManager in _managers)
            {
                variableManager.VariablesInfoAdded -= VariableManagerOnVariablesInfoAdded;
                variableManager.VariableInfoRemoved -= VariableManagerOnVariableInfoRemoved;
            }

            _variables.Clear();

            foreach (var node in _nodes.Values)
            {
                node.ContextMenu?.Dispose();
                node.Dispose();
            }

            _nodes.Clear();
        }

        private readonly IScrollToElementFacade _focusFacade;
        /// <summary>
        /// Keyed by UniqueId, the same keys as _nodes.
        /// </summary>
        private Dictionary<Guid, CommonVariableDescriptor> _variables;
        private Dictionary<Guid, NTreeNode> _nodes;
        private IVariablesListView _view;
        private NTreeNode _selectedNode;

        /// <summary>
        /// Starts empty so DisposeTreeResources can run before SetManagers has ever been called.
        /// </summary>
        private IEnumerable<IVariableManager> _managers = Enumerable.Empty<IVariableManager>();
        /// <summary>
        /// Starts as the title with an empty variable name, matching what SetManagers sets after a
        /// reset.
        /// </summary>
        private string _referencesTitle = string.Format(Resources.VariableReferencesListTitle, string.Empty);
        private string _filterValue;
        private bool _canClearFilter;
        private readonly VariableListContextMenuTool _contextMenuTool;
        private readonly ISelectVariableService _editVariable;
    }
}

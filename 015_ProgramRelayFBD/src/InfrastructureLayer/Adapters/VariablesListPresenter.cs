/*
 * Presents the variables of a set of variable managers as a filterable tree. For the selected
 * variable it also lists the document references, and choosing one can scroll the editor to its
 * element. View must be set once before SetManagers, which builds one descriptor and one tree node
 * per variable, both keyed by UniqueId; the tree shows only the nodes that pass the current
 * filter. Manager add and remove events keep both dictionaries and the tree in step, and the
 * selected variable's ReferencesChanged event rebuilds the reference list. Dispose and every
 * SetManagers call unhook these events and dispose the descriptors and nodes.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using ApplicationLayer;
	using ApplicationLayer.SchemeEditor;
	using ApplicationLayer.VariablesTable;
	using DomainLayer.Interfaces;
	using Helper;
	using MVP;
	using Nevron.GraphicsCore;
	using Nevron.UI;
	using Nevron.UI.WinForm.Controls;
	using Jalmenex.ProgrammableRelay;
	using Properties;
	using Color = System.Drawing.Color;
	using Image = System.Drawing.Image;
	using TreeNode = System.Windows.Forms.TreeNode;

	internal class VariablesListPresenter : BaseViewModel, IUpdateVariablePanelNodeService, IDisposable {
		private readonly IScrollToElementFacade _focusFacade;
		private Dictionary<Guid, CommonVariableDescriptor> _variables;
		/// <summary>
		/// Holds a node for every key in _variables, including nodes that the filter hides;
		/// FilterNodes looks nodes up by those keys.
		/// </summary>
		private Dictionary<Guid, NTreeNode> _nodes;
		/// <summary>
		/// Starts empty, so tearing down before the first SetManagers call has no managers to
		/// unhook.
		/// </summary>
		private IEnumerable<IVariableManager> _managers = Enumerable.Empty<IVariableManager>();
		private IVariablesListView _view;
		private NTreeNode _selectedNode;
		private string _filterValue;
		private bool _canClearFilter;
		private readonly VariableListContextMenuTool _contextMenuTool;
		private readonly ISelectVariableService _selectVariableService;
		private readonly IGetVariableDescriptorService _getVariableDescriptorService;

		public NTreeNode SelectedNode {
			get {
				return _selectedNode;
			}
			set {
				var var = value.Tag as BaseVariableInfo;
				// Nodes without a BaseVariableInfo tag are ignored, and the previous selection
				// stays.
				if (var == null) {
					return;
				}

				// The old variable is unhooked first, so this presenter handles ReferencesChanged
				// only for the selected variable.
				UnregisterCurrentVariable();
				_selectedNode = value;
				_view.RefencesView.Nodes.Clear();
				_view.RefencesView.Nodes.AddRange(GetReferences(var).Select(CreateReference).ToArray());
				var.ReferencesChanged += OnReferencesChanged;
				ReferencesTitle = string.Format(Resources.VariableReferencesListTitle,
					((NLightUIItem)_selectedNode)?.Text ?? "");

				FireNodesCountChanged();
			}
		}

		private void UnregisterCurrentVariable() {
			var var = _selectedNode?.Tag as BaseVariableInfo;

			if (var != null) {
				var.ReferencesChanged -= OnReferencesChanged;
			}
		}

		public void ScrollToReference(TreeNode node) {
			var reference = node?.Tag as VariableReferenceFromDocument;
			if (reference != null) {
				_focusFacade.ScrollToElement(reference.Element);
			}
		}

		string _referencesTitle = string.Format(Resources.VariableReferencesListTitle, string.Empty);

		public string FilterValue {
			get {
				return _filterValue;
			}
			set {
				_filterValue = value;
				// FilterNodes needs View to be set; CanClearFilter is true for any non-empty
				// filter.
				_canClearFilter = !string.IsNullOrEmpty(value);
				FilterNodes();
				OnPropertyChanged(nameof(CanClearFilter));
			}
		}

		public bool CanClearFilter {
			get {
				return _canClearFilter;
			}
		}

		public void ClearFilter() {
			FilterValue = string.Empty;
		}

		public event EventHandler NodesCountChanged;

		public VariablesListPresenter(IScrollToElementFacade focusFacade, ISelectVariableService selectVariableService, IGetVariableDescriptorService getVariableDescriptorService) {
			// Only focusFacade is checked for null; the two services are stored as given.
			_focusFacade = focusFacade ?? throw new ArgumentNullException(nameof(focusFacade));
			_selectVariableService = selectVariableService;
			_variables = new Dictionary<Guid, CommonVariableDescriptor>();
			_nodes = new Dictionary<Guid, NTreeNode>();
			_contextMenuTool = new VariableListContextMenuTool();
			_getVariableDescriptorService = getVariableDescriptorService;
		}

		internal void SetManagers(IEnumerable<IVariableManager> managers) {
			if (_view == null) {
				throw new InvalidOperationException(nameof(_view));
			}

			_selectedNode = null;
			// Teardown runs while _managers still holds the old managers, so their events are
			// unhooked before the new list replaces it.
			DisposeTreeResources();
			_view.VariablesView.Nodes?.Clear();
			_view.RefencesView.Nodes?.Clear();
			FireNodesCountChanged();

			ReferencesTitle = string.Format(Resources.VariableReferencesListTitle, string.Empty);
			// ToList takes a snapshot, so the managers unhooked later are the same ones hooked
			// here.
			_managers = managers.ToList();

			foreach (var manager in _managers) {
				manager.VariablesInfoAdded += VariableManagerOnVariablesInfoAdded;
				manager.VariableInfoRemoved += VariableManagerOnVariableInfoRemoved;
			}

			// The shared empty variable is left out; ToDictionary throws ArgumentException if two
			// entries share a UniqueId.
			_variables = (from doc in _managers
					from desc in doc.GetVariables(null)
														 where desc != EmptyVariableInfo.Instance
														 select new CommonVariableDescriptor(desc))
				.ToDictionary(desc => desc.InfoVariable.UniqueId, desc => desc);

			// A node is made for every variable, so filtering only changes which nodes the tree
			// holds.
			_nodes = _variables.ToDictionary(v => v.Key, v => CreateNode(v.Value));
			// With no filter every node is added; otherwise the current filter is applied.
			if (string.IsNullOrEmpty(_filterValue)) {
				_view.VariablesView.Nodes.AddRange(_nodes.Values.ToArray());
			} else {
				FilterNodes();
			}
		}

		public string ReferencesTitle {
			get {
				return _referencesTitle;
			}
			private set {
				_referencesTitle = value;
				OnPropertyChanged(nameof(ReferencesTitle));
			}
		}

		public IVariablesListView View {
			get {
				return _view;
			}
			set {
				if (_view != null) {
					// The view can be attached only once; a second assignment throws.
					throw new InvalidOperationException(nameof(_view));
				}
				_view = value ?? throw new ArgumentNullException(nameof(IVariablesListView));
				_view.VariablesView.ItemNotify += OnVariablesViewItemNotify;
			}
		}

		public void UpdateNodeImageByVariable(BaseVariableInfo variableInfo) {
			if (_nodes.TryGetValue(variableInfo.UniqueId, out var node)) {
				node.Image = VariableTypeToImage(variableInfo.TypeVariable);
			}
		}

		public void UpdateNodeTextByVariable(BaseVariableInfo variableInfo) {
			if (_nodes.TryGetValue(variableInfo.UniqueId, out var node)) {
				node.Text = variableInfo.NameVariable;

				// With no filter every node is already in the tree, so only the text changes.
				if (string.IsNullOrEmpty(_filterValue)) {
					return;
				}

				if (!_variables.TryGetValue(variableInfo.UniqueId, out var commonVariableDescriptor)) {
					throw new InvalidOperationException();
				}

				var contains = _view.VariablesView.Nodes.Contains(node);
				// After a rename the filter is checked again. The node stays or is added only when
				// the filter matches and the match includes NameVariable; otherwise it is taken
				// out of the tree.
				if (commonVariableDescriptor.FilterByString(_filterValue)
					&& commonVariableDescriptor.FilteredBy.Contains("NameVariable")) {

					if (!contains) {
						_view.VariablesView.Nodes.Add(node);
					}
				} else {
					if (contains) {
						_view.VariablesView.Nodes.Remove(node);
					}
				}
			}
		}

		/// <summary>
		/// This handler is registered only on the selected variable, so the selected node's tag is
		/// the variable whose references are reloaded. BeginUpdate and EndUpdate wrap the rebuild.
		/// </summary>
		private void OnReferencesChanged(object sender, EventArgs eventArgs) {
			_view.RefencesView.BeginUpdate();

			_view.RefencesView.Nodes.Clear();
			
			_view.RefencesView.Nodes.AddRange(GetReferences((BaseVariableInfo)_selectedNode.Tag).
				Select(CreateReference).ToArray());

			_view.RefencesView.EndUpdate();
			FireNodesCountChanged();
		}

		private void OnVariablesViewItemNotify(object sender, NLightUIItemNotifyData data) {
			NTreeNode node;

			switch (data.NotifyCode) {
				case NLightUINotifyCode.SelectionChange:
					SelectedNode = (NTreeNode) data.Sender;
					break;
				case NLightUINotifyCode.DrawRequested:
					node = (NTreeNode) data.Sender;
					// The tooltip text is fetched from the descriptor service on each draw
					// request, replacing the name-only tooltip set in CreateNode.
					node.TooltipInfo = new NTooltipInfo {
						CaptionText = _getVariableDescriptorService.GetByVariable((BaseVariableInfo) node.Tag)
					};
					break;
				case NLightUINotifyCode.ContextMenu:
					node = (NTreeNode)data.Sender;
					var variablenfo = (BaseVariableInfo)node.Tag;
					_contextMenuTool.ShowContextMenu(variablenfo, _selectVariableService);
					data.Handled = true;
					break;
			}
		}

		public void ChangeContextMenuToolState(IVariableListContextMenuToolState state) {
			_contextMenuTool.ChangeState(state);
		}

		private void VariableManagerOnVariableInfoRemoved(object o, Guid guid) {
			// The descriptor is unhooked and disposed before it leaves the dictionary; unknown ids
			// do nothing.
			if (_variables.ContainsKey(guid)) {
				var descriptor = _variables[guid];
				descriptor.InfoVariable.ReferencesChanged -= OnReferencesChanged;
				descriptor.Dispose();
				_variables.Remove(guid);
			}

			if (_nodes.ContainsKey(guid)) {
				var node = _nodes[guid];

				if (_view.VariablesView.Nodes.Contains(node)) {
					_view.VariablesView.Nodes.Remove(node);
				}

				// Unsubscribes from the selected variable only when that variable is removed.
				var selectedNode = ((BaseVariableInfo) _selectedNode?.Tag)?.UniqueId;

				if (selectedNode != null && selectedNode == guid) {
					UnregisterCurrentVariable();
					_view.RefencesView.Nodes.Clear();
				}
				
				// The node is disposed only after it has been taken out of the tree.
				node.Dispose();
				_nodes.Remove(guid);
			}
		}

		private NTreeNode CreateNode(CommonVariableDescriptor desc) {
			var node = new NTreeNode();
			node.Text = desc.InfoVariable.NameVariable;
			node.Tag = desc.InfoVariable;
			node.Image = VariableTypeToImage(desc.InfoVariable.TypeVariable);
			// ImageSize is the 16×16 size of the icons.
			node.ImageSize = new NSize(16, 16);
			node.TooltipInfo = new NTooltipInfo() {CaptionText = desc.InfoVariable.NameVariable};
			return node;
		}

		/// <summary>
		/// Uint, Int and Time share the integer icon; any other type, Unknown included, falls back
		/// to the boolean icon.
		/// </summary>
		private Image VariableTypeToImage(VariableType type) {
			switch (type) {
				case VariableType.Boolean:
					return Resources.BooleanVariable_16;
				case VariableType.Uint:
				case VariableType.Int:
				case VariableType.Time:
					return Resources.IntegerVariable_16;
				case VariableType.Float:
					return Resources.FloatVariable_16;
			}
			return Resources.BooleanVariable_16;
		}

		private static TreeNode CreateReference(VariableReferenceFromDocument r) {
			// The reference itself goes into Tag, so ScrollToReference can recover its element;
			// the text is the reference's path.
			return new TreeNode(r.GetPath()) { Tag = r, ForeColor = Color.FromArgb(0, 0, 238) };
		}

		private void VariableManagerOnVariablesInfoAdded(object o, IEnumerable<Guid> enumerable) {
			foreach (var descriptor in from en in enumerable
				from desc in _managers.Select(man => man.GetVariableDescriptor(en)).OfType<BaseVariableInfo>()
				select new CommonVariableDescriptor(desc)) {
				var guid = descriptor.InfoVariable.UniqueId;
				// Indexer assignment replaces an existing entry for the same id instead of
				// throwing, unlike ToDictionary in SetManagers.
				_variables[guid] = descriptor;
				var node = CreateNode(descriptor);
				_nodes[guid] = node;

				if (string.IsNullOrEmpty(_filterValue)) {
					_view.VariablesView.Nodes.Add(node);
					continue;
				}

				// Under an active filter, a new node appears only when the match includes
				// NameVariable, the same rule used after a rename.
				if (descriptor.FilterByString(_filterValue) && descriptor.FilteredBy.Contains("NameVariable")) {
					_view.VariablesView.Nodes.Add(node);
				}
			}
		}

		private static IEnumerable<VariableReferenceFromDocument> GetReferences(BaseVariableInfo variable) {
			return variable.GetReferences().OfType<VariableReferenceFromDocument>();
		}

		private void FilterNodes() {
			_view.VariablesView.Suspend();

			_view.VariablesView.Nodes.Clear();
			// A variable is shown when FilterByString matches and FilteredBy is either empty or
			// contains NameVariable; the existing node for its id is reused.
			var newNodes = _variables.Values.Where(v => v.FilterByString(_filterValue))
				.Where(v => !v.FilteredBy.Any() || v.FilteredBy.Any(f => f.Equals("NameVariable")))
				.Select(v => _nodes[v.InfoVariable.UniqueId]).ToArray();
			_view.VariablesView.Nodes.AddRange(newNodes);

			_view.VariablesView.Resume();
			_view.VariablesView.Invalidate();
		}

		private void FireNodesCountChanged() {
			NodesCountChanged?.Invoke(this, EventArgs.Empty);
		}

		public void Dispose() {
			DisposeTreeResources();
		}

		private void DisposeTreeResources() {
			// Removing a handler that was never added does nothing, so every variable can be
			// unhooked without knowing which one was selected.
			foreach (var variable in _variables.Values) {
				variable.InfoVariable.ReferencesChanged -= OnReferencesChanged;
				variable.Dispose();
			}

			// _managers is not cleared, so a later call unhooks the same managers again, which
			// also does nothing.
			foreach (var manager in _managers) {
				manager.VariablesInfoAdded -= VariableManagerOnVariablesInfoAdded;
				manager.VariableInfoRemoved -= VariableManagerOnVariableInfoRemoved;
			}

			_variables.Clear();

			foreach (var node in _nodes.Values) {
				node.ContextMenu?.Dispose();
				node.Dispose();
			}

			_nodes.Clear();
		}
	}
}

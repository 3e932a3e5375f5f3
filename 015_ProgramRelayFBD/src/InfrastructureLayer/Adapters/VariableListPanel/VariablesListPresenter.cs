/*
 * Keeps a variable tree view and a references list in step with a variable manager and its section
 * catalog. SetManager subscribes to the manager's and catalog's events and creates one NTreeNode
 * per variable in _variableNodes. It then builds root nodes per meta type, or per device and
 * interface for network variables, and hangs sections and the cached variable nodes beneath them.
 * Later events move, insert, replace or remove those same cached nodes. Selection in the view
 * reaches SelectedNodes through OnVariablesViewItemNotify, which lists the references of a single
 * selected variable. View must be set once before SetManager, and ClearManager or Dispose undo the
 * subscriptions and dispose the cached nodes.
 */
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Helpers;
using ProgramRelayFBD.Properties;
using MasterModbus.Domain;
using MVP;
using Nevron.GraphicsCore;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Interfaces;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Jalmenex.MessageBox;
using static ProgramRelayFBD.VariableMetaTypeExtensions;
using static System.Windows.Forms.Control;
using TreeView = System.Windows.Forms.TreeView;
using TreeNode = System.Windows.Forms.TreeNode;
using VariableType = Jalmenex.ProgrammableRelay.VariableType;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableListPanel;

/// <summary>
/// Отвечает за данные и поведение на панели
/// </summary>
internal partial class VariablesListPresenter : BaseViewModel, IUpdateVariablePanelNodeService, IDisposable
{
	/// <summary>
	/// Notify codes matched in OnVariablesViewItemNotify; a notify with any other code is ignored.
	/// </summary>
	private const int GetTooltipInfoNotifyCode = 7;
	private const int SelectionChangeNotifyCode = 11;
	private const int ContextMenuNotifyCode = 17;
	private const int ClickUpNotifyCode = 21;

	private readonly IScrollToElementFacade _focusFacade;
	private readonly IDeviceDescriptor _deviceDescriptorContainer;
	private readonly ISelectVariableService _selectVariableService;
	/// <summary>
	/// Builds the full tooltip for a variable node when the view asks for it.
	/// </summary>
	private readonly TooltipFactory _tooltipFactory;
	/// <summary>
	/// Shows the context menu for a variable; its behaviour is switched through
	/// ChangeContextMenuToolState.
	/// </summary>
	private readonly VariableListContextMenuTool _contextMenuTool;
	private IVariablesListView _view;
	/// <summary>
	/// The presenter's own copy of the selection. Once assigned through SelectedNodes, every entry
	/// has a BaseVariableInfo in Tag, and while exactly one is held the presenter listens to that
	/// variable's ReferencesChanged.
	/// </summary>
	private List<NTreeNode> _selectedNodes = new List<NTreeNode>();
	/// <summary>
	/// The title with an empty variable name, the same text ClearManager restores.
	/// </summary>
	private string _referencesTitle = string.Format(Resources.VariableReferencesListTitle, string.Empty);
	private IVariableManager _variableManager;
	/// <summary>
	/// Variable nodes keyed by variable id, kept in the manager's variable order. The same node
	/// objects are moved between catalog nodes, and VariableManagerOnVariablePositionChanged
	/// re-sorts siblings by this order.
	/// </summary>
	private OrderedDictionary<Guid, NTreeNode> _variableNodes;
	private string _filterValue;
	private bool _canClearFilter;
	/// <summary>
	/// Set while the presenter changes the view's selection itself, so the selection-change
	/// notifies those changes raise are skipped rather than handled again.
	/// </summary>
	private bool _isUpdatingSelection;

	public List<NTreeNode> SelectedNodes
	{
		get => _selectedNodes;
		set
		{
			// The whole assignment is ignored when any node holds something other than a variable,
			// for example a catalog section. The previous selection and references list then stay
			// as they were.
			if (value == null || value.Any(n => n.Tag is not BaseVariableInfo))
				return;

			// Detaches from the old selection first, so a variable that is no longer selected
			// cannot refresh the references list.
			UnregisterCurrentVariables();
			_selectedNodes = value;
			_view.RefencesView.Nodes.Clear();
			// References are listed only for a single selection. With zero or several nodes the
			// list stays empty and the title is cleared.
			if (_selectedNodes.Count == 1)
			{
				var variableInfo = (BaseVariableInfo)_selectedNodes[0].Tag;
				_view.RefencesView.Nodes.AddRange(GetReferences(variableInfo).Select(CreateReference).ToArray());
				// UnregisterCurrentVariables ran above, so reassigning the same list, as
				// RestorePreviousSelection does, leaves one subscription rather than two.
				variableInfo.ReferencesChanged += OnReferencesChanged;
				ReferencesTitle = string.Format(Resources.VariableReferencesListTitle, _selectedNodes[0].Text ?? "");
			}
			else
				ReferencesTitle = string.Empty;

			FireNodesCountChanged();
		}
	}

	/// <summary>
	/// Yields an empty sequence when no manager is set, so code that reads variables before
	/// SetManager or after ClearManager sees nothing.
	/// </summary>
	private IEnumerable<BaseVariableInfo> Variables => _variableManager?.GetVariables() ?? [];

	public VariablesListPresenter(
		IScrollToElementFacade focusFacade,
		ISelectVariableService selectVariableService,
		IDeviceDescriptor deviceDescriptorContainer)
	{
		_focusFacade = focusFacade ?? throw new ArgumentNullException(nameof(focusFacade));
		_selectVariableService = selectVariableService;
		_deviceDescriptorContainer = deviceDescriptorContainer;
		_variableNodes = new OrderedDictionary<Guid, NTreeNode>();
		_contextMenuTool = new VariableListContextMenuTool();
		_tooltipFactory = new TooltipFactory();
	}

	/// <summary>
	/// Only nodes made by CreateReference carry a VariableReferenceFromDocument; for a null node or
	/// any other node nothing happens.
	/// </summary>
	public void ScrollToReference(TreeNode node)
	{
		if (node?.Tag is VariableReferenceFromDocument documentRef)
		{
			_focusFacade.ScrollToElement(documentRef.Element);
		}
	}

	public void ChangeContextMenuToolState(IVariableListContextMenuToolState state)
	{
		_contextMenuTool.ChangeState(state);
	}

	public string FilterValue
	{
		get => _filterValue;
		// Every assignment re-runs the filter over all cached variable nodes, even when the value
		// is unchanged.
		set
		{
			_filterValue = value;
			_canClearFilter = !string.IsNullOrEmpty(value);
			FilterNodes();
			OnPropertyChanged(nameof(FilterValue));
			OnPropertyChanged(nameof(CanClearFilter));
		}
	}

	public bool CanClearFilter => _canClearFilter;

	public void ClearFilter()
	{
		// Goes through the setter so the filter is re-applied and both properties are reported
		// changed.
		FilterValue = string.Empty;
	}

	public event EventHandler NodesCountChanged;

	public string ReferencesTitle
	{
		get => _referencesTitle;
		private set
		{
			_referencesTitle = value;
			OnPropertyChanged(nameof(ReferencesTitle));
		}
	}

	public IVariablesListView View
	{
		get => _view;
		set
		{
			// The view can be attached only once; a second assignment throws.
			if (_view != null)
			{
				throw new InvalidOperationException(nameof(_view));
			}

			_view = value ?? throw new ArgumentNullException(nameof(View));
			_view.VariablesView.ItemNotify += OnVariablesViewItemNotify;
		}
	}

	/// <summary>
	/// Empties the presenter but keeps the view. Selection handlers are detached before both
	/// selection lists are cleared. DisposeTreeResources then removes the manager subscriptions and
	/// disposes the cached nodes while _variableManager is still set.
	/// </summary>
	internal void ClearManager()
	{
		UnregisterCurrentVariables();
		ClearSelectedNodes();
		_selectedNodes.Clear();
		DisposeTreeResources();
		_view.VariablesView.Nodes?.Clear();
		_view.RefencesView.Nodes?.Clear();
		FireNodesCountChanged();
		ReferencesTitle = string.Format(Resources.VariableReferencesListTitle, string.Empty);
		// Dropped last, because DisposeTreeResources needs the old manager to unsubscribe its
		// events and to reach its variables.
		_variableManager = null;
	}

	internal void ExpandAllCatalogs()
	{
		if (_view?.VariablesView?.Nodes == null)
			return;

		foreach (var node in GetCatalogRootNodes())
		{
			node.ExpandAll();
		}
	}

	internal void CollapseAllCatalogs()
	{
		if (_view?.VariablesView?.Nodes == null)
			return;

		foreach (var node in GetCatalogRootNodes())
		{
			// Selected variables under this root are deselected before it collapses, so hidden
			// nodes do not stay selected.
			ClearSelectionIfHiddenBy(node);
			node.CollapseAll();
		}
	}

	internal void SelectVariableNode(IVariableDescriptor variableDescriptor)
	{
		// Does nothing for a variable that has no cached node.
		if (!_variableNodes.TryGetValue(variableDescriptor.UniqueId, out var node))
			return;

		ClearSelectedNodes();
		// Parents are expanded before EnsureVisible so the node can be scrolled into view.
		ExpandParentCatalogs(node);
		node.Selected = true;
		_view.VariablesView.EnsureVisible(node);
	}

	internal void SetManager([NotNull] IVariableManager manager)
	{
		if (_view == null)
		{
			throw new InvalidOperationException(nameof(_view));
		}

		// Clearing first means that switching managers drops the previous manager's subscriptions
		// and nodes before the new ones are built.
		ClearManager();
		_variableManager = manager;
		_variableManager.VariablesInfoAdded += VariableManagerOnVariablesInfoAdded;
		_variableManager.VariablesInfoInserted += OnVariablesInfoInserted;
		_variableManager.VariableInfoReplaced += OnVariableInfoReplaced;
		_variableManager.VariableInfoRemoved += VariableManagerOnVariableInfoRemoved;
		_variableManager.VariablePositionChanged += VariableManagerOnVariablePositionChanged;

		_variableManager.Catalog.SectionVariableLinkAdded += CatalogOnSectionVariableLinkChanged;
		_variableManager.Catalog.SectionVariableLinkRemoved += CatalogOnSectionVariableLinkChanged;
		_variableManager.Catalog.SectionCreated += CatalogSectionOnCreated;
		_variableManager.Catalog.SectionRenamed += CatalogSectionOnRenamed;
		_variableManager.Catalog.SectionRemoved += CatalogSectionOnRemoved;
		_variableManager.Catalog.SectionIndexChanged += CatalogOnSectionIndexChanged;

		// Each variable except the shared EmptyVariableInfo.Instance gets its node here, up front;
		// the tree building below only places these cached nodes. CreateVariableNode throws for a
		// variable with an empty name.
		_variableNodes = Variables.Where(variable => variable != EmptyVariableInfo.Instance).
			ToOrderedDictionary(v => v.UniqueId, v => CreateVariableNode(v));

		// The roots go into the view before the cleanup calls, because both cleanups search the
		// view's nodes.
		_view.VariablesView.Nodes.AddRange(BuildAndPopulateTreeViewRootNodes());

		// Removes the service root and the network roots that ended up with no children.
		CleanUpServiceVariablesRootIfEmpty();
		CleanUpEmptyNetworkRoots();
		_view.VariablesView.ExpandAll();
	}

	/// <summary>
	/// Builds the top level with one group per VariableMetaType except None, in enum order. A
	/// non-network type gets one root named by its display name. A network type gets a root per
	/// device when all its devices are IDeviceInstance; otherwise it gets a root per Modbus
	/// protocol interface with device roots below. With no variables of a network type, All is true
	/// on the empty array and nothing is added. Remote also gets a root per distinct remote slave
	/// device.
	/// </summary>
	private NTreeNode[] BuildAndPopulateTreeViewRootNodes()
		=> Enum.GetValues(typeof(VariableMetaType)).Cast<VariableMetaType>()
			.Where(meta => meta != VariableMetaType.None)
			.SelectMany(meta =>
			{ 
				var metaType = meta.GetVariableInfoType();
				var result = new List<NTreeNode>();

				if (!typeof(INetworkVariableInfo).IsAssignableFrom(metaType))
				{ 
					result.Add(CreateCatalogSectionNode(VariableCatalogSection.GetRoot(meta.GetDisplayName(), meta)));
				}
				else 
				{
					var modbusDevices = GetModbusDevices(metaType).ToArray();
					if (modbusDevices.All(deviceInfo => deviceInfo is IDeviceInstance))
					{ 
						result.AddRange(modbusDevices.Select(deviceInfo => CreateCatalogDeviceModelNode(meta, deviceInfo)));
					} 
					else
					{
						result.AddRange(GetModbusProtocolInterfaces(modbusDevices).Select(item => CreateDeviceInterfaceModelRootNode(meta, item)));
					}
				}

				if (meta == VariableMetaType.Remote)
				{
					result.AddRange(GetRemoteDevices().ToArray().Select(remoteDevice => CreateCatalogDeviceModelNode(meta, remoteDevice)));
				}

				// Each root is filled with sections and variables before it is returned.
				result.ForEach(PopulateCatalogRootNode);
				
				return result;
			}).ToArray();

	/// <summary>
	/// The device roots created here are left empty; PopulateCatalogRootNode fills them later,
	/// because it visits the nodes GetAllChildTreeNodes returns below the interface root.
	/// </summary>
	private static NTreeNode CreateDeviceInterfaceModelRootNode(VariableMetaType meta, IModbusProtocolInterfaceInfo interfaceModel)
	{ 
		var nNode = CreateCatalogInterfaceNode(meta, interfaceModel);
		if (interfaceModel is IModelInfo modelInfo)
		{
			foreach (var child in modelInfo.GetModelChildren().OfType<IModbusDevice>())
			{
				nNode.Nodes.Add(CreateCatalogDeviceModelNode(meta, child));
			}
		}
		return nNode;
	}

	/// <summary>
	/// Visits each node that GetAllChildTreeNodes(true) returns, each read as a
	/// VariableCatalogSection. The list is copied with ToList before children are added, so newly
	/// attached section nodes are not visited again. For each node, top-level catalog sections with
	/// the same meta type and device id are attached with their whole subtree. Matching variables
	/// not yet placed under it then go on top.
	/// </summary>
	private void PopulateCatalogRootNode(NTreeNode catalogTypeRootNode)
	{
		foreach (var child in catalogTypeRootNode.GetAllChildTreeNodes(true).ToList())
		{
			var rootCatalogSection = child.GetDataBoundItem<VariableCatalogSection>();
			foreach (var catalogSection in _variableManager.Catalog.GetSections(section => section.VariableMetaType == rootCatalogSection.VariableMetaType &&
				    section.DeviceId == rootCatalogSection.DeviceId && section.Parent == null))
			{
				var catalogSectionNode = CreateCatalogSectionNode(catalogSection);
				PopulateCatalogSectionNode(catalogSectionNode);
				child.Nodes.Add(catalogSectionNode);
			}

			// Takes variables of the section's meta type (and, for network variables, the same
			// device id) that are not already somewhere below this node, for example inside a
			// section attached above. Each is inserted at index 0 in reversed order, so the block
			// ends up above the sections in manager order: ids A, B, C are inserted as C, B, A and
			// read A, B, C.
			foreach (var varId in Variables.Where(v => v.MetaType == rootCatalogSection.VariableMetaType && (v is not INetworkVariableInfo networkVariableInfo ||
				networkVariableInfo.VariableModel.DeviceModelInfo.UniqueId == rootCatalogSection.DeviceId)).Select(v => v.UniqueId).
				Except(child.GetAllChildTreeNodes(false).Where(n => n.Tag is BaseVariableInfo).Select(n => ((BaseVariableInfo)n.Tag).UniqueId)).Reverse())
			{ 
				if (_variableNodes.TryGetValue(varId, out var variableNode))
				{ 
					child.Nodes.Insert(0, variableNode);
				}
			}
		}
	}

	private void CleanUpServiceVariablesRootIfEmpty()
	{
		if (View.VariablesView.TryFindNodeByTag<VariableCatalogSection>(n =>
				n.UniqueId == Guid.Empty && n.VariableMetaType == VariableMetaType.Service, out var section,
			out var catalog))
		{ 
			// The service root is removed only when it has no children at all.
			if (section.Nodes.Count == 0)
			{
				View.VariablesView.Nodes.Remove(section);
			}
		}
	}

	private void CleanUpEmptyNetworkRoots()
	{
		// Iterates a copy because RemoveIfEmptyNetworkRoot may remove top-level nodes from this
		// collection.
		foreach (var rootNode in View.VariablesView.Nodes.ToList())
		{
			RemoveIfEmptyNetworkRoot(rootNode);
		}
	}

	/// <summary>
	/// A device or interface root (a root section with a device id) goes once nothing is under it;
	/// the device roots below an interface root go first, so an interface left without devices goes
	/// too.
	/// </summary>
	private static void RemoveIfEmptyNetworkRoot(NTreeNode node)
	{
		if (node.Tag is not VariableCatalogSection { DeviceId: not null } section || section.UniqueId != Guid.Empty)
			return;

		// A copy is needed because the recursive calls can remove children from this collection.
		foreach (var child in node.Nodes.ToList())
		{
			RemoveIfEmptyNetworkRoot(child);
		}

		if (node.Nodes.Count == 0)
		{
			// Removing through OwnerCollection works both for top-level roots and for device roots
			// nested under an interface root.
			node.OwnerCollection?.Remove(node);
		}
	}

	public void UpdateNodeImageByVariable(BaseVariableInfo variableInfo)
	{
		// A variable without a cached node is skipped.
		if (_variableNodes.TryGetValue(variableInfo.UniqueId, out var node))
			node.Image = VariableTypeToImage(variableInfo.TypeVariable);
	}

	public void UpdateNodeTextByVariable(BaseVariableInfo variableInfo)
	{
		if (_variableNodes.TryGetValue(variableInfo.UniqueId, out var node))
		{
			node.Text = variableInfo.NameVariable;
			// With no filter, renaming is all that is needed; otherwise the filter is checked
			// again against the new name.
			if (String.IsNullOrEmpty(_filterValue))
				return;

			using CommonVariableDescriptor descriptor = new CommonVariableDescriptor(variableInfo);
			var containsNode = _view.VariablesView.Nodes.Contains(node);
			if (descriptor.FilterByString(_filterValue) && descriptor.FilteredBy.Contains(nameof(variableInfo.NameVariable)))
			{
				if (!containsNode)
					_view.VariablesView.Nodes.Add(node);
			}
			else if (containsNode)
				_view.VariablesView.Nodes.Remove(node);
		}
	}

	/// <summary>
	/// Case order matters. An RS-485 interface is tested before the general Modbus interface case,
	/// and a remote slave device before the general IModbusDevice case, so each gets its own text
	/// format. If the lookup in a case's when clause finds no node, the later cases are tried. The
	/// device cases produce the same text that CreateCatalogDeviceModelNode gives.
	/// </summary>
	public void UpdateNodeTextByModel(IModelInfo modelInfo)
	{
		switch (modelInfo)
		{
			case IRs485InterfaceInfo rs485InterfaceInfo when View.VariablesView.TryFindNodeByTag<VariableCatalogSection>(vcs => vcs.UniqueId == Guid.Empty && vcs.DeviceId == rs485InterfaceInfo.UniqueId, out var nNode, out var catalog):
				nNode.Text = $"{catalog.VariableMetaType.GetDisplayName()}, {rs485InterfaceInfo.Mode}, {rs485InterfaceInfo}";
				break;

			case IModbusProtocolInterfaceInfo modbusProtocolInterfaceModel when View.VariablesView.TryFindNodeByTag<VariableCatalogSection>(vcs => vcs.UniqueId == Guid.Empty && vcs.DeviceId == modbusProtocolInterfaceModel.UniqueId, out var nNode, out var catalog):
				nNode.Text = $"{catalog.VariableMetaType.GetDisplayName()}, {modbusProtocolInterfaceModel}";
				break;

			case RemoteSlaveDeviceModel slaveDeviceModel when View.VariablesView.TryFindNodeByTag<VariableCatalogSection>(vcs => vcs.UniqueId == Guid.Empty && vcs.DeviceId == slaveDeviceModel.UniqueId, out var nNode, out var catalog):
				nNode.Text = $"{slaveDeviceModel.Name},{slaveDeviceModel.InterfaceType},{slaveDeviceModel.Address}";
				break;

			case IModbusDevice modbusDeviceModel when View.VariablesView.TryFindNodeByTag<VariableCatalogSection>(vcs => vcs.UniqueId == Guid.Empty && vcs.DeviceId == modbusDeviceModel.UniqueId, out var nNode, out var catalog):
				nNode.Text = modbusDeviceModel.Name ?? modbusDeviceModel.Mode.ToString();
				break;
		}
	}

	/// <summary>
	/// The sender is not used; the list is rebuilt from the current single selection, inside
	/// BeginUpdate/EndUpdate so it is redrawn once.
	/// </summary>
	private void OnReferencesChanged(object sender, EventArgs eventArgs)
	{
		_view.RefencesView.BeginUpdate();
		_view.RefencesView.Nodes.Clear();
		if (_selectedNodes.Count == 1)
		{
			var variableInfo = (BaseVariableInfo)_selectedNodes[0].Tag;
			_view.RefencesView.Nodes.AddRange(GetReferences(variableInfo).Select(CreateReference).ToArray());
		}
		_view.RefencesView.EndUpdate();
		FireNodesCountChanged();
	}

	private void OnVariablesViewItemNotify(object sender, NLightUIItemNotifyData data)
	{
		switch (data.NotifyCode)
		{
			case SelectionChangeNotifyCode:

				if (_isUpdatingSelection)
				{
					break;
				}

				var uiSelectedNodes = GetUiSelectedVariableNodes();

				// With Ctrl or Shift held, the new selection is accepted only when all its nodes
				// share the catalog of the first previously selected node; otherwise the old
				// selection is put back. A plain click replaces the selection without this check.
				if ((ModifierKeys & (Keys.Control | Keys.Shift)) != Keys.None && !AreNodesFromSameCatalog(uiSelectedNodes))
				{
					RestorePreviousSelection();
					break;
				}

				SelectedNodes = uiSelectedNodes;

				break;

			case GetTooltipInfoNotifyCode:
				{
					var node = (NTreeNode)data.Sender;
					if (node.Tag is not BaseVariableInfo varInfo) break;

					// Replaces the name-only tooltip set in CreateVariableNode with the full one
					// built on request.
					node.TooltipInfo = _tooltipFactory.CreateByVariable(varInfo, _deviceDescriptorContainer.GetDeviceDescription().DeviceFamily.VersionContainers);
				}
				break;

			case ContextMenuNotifyCode:
				{
					if (((NTreeNode)data.Sender).Tag is BaseVariableInfo selectedVariable)
						_contextMenuTool.ShowContextMenu(selectedVariable, _selectVariableService);

					// The notify is marked handled for any node, including section nodes, where no
					// menu is shown.
					data.Handled = true;
				}
				break;

			case ClickUpNotifyCode:
				{
					var clickedNode = data.Sender as NTreeNode;
					// Clicking a section node deselects the selected variables beneath it, the
					// same step CollapseAllCatalogs takes before collapsing.
					if (clickedNode != null && clickedNode.Tag is VariableCatalogSection)
					{
						ClearSelectionIfHiddenBy(clickedNode);
					}
				}
				break;
		}
	}

	/// <summary>
	/// Detaches the node from its parent and, if it was selected, re-reads the selection from the
	/// view after it has left the tree. It then removes the ReferencesChanged handler, drops the
	/// cache entry and disposes the node. Empty network roots are cleaned up even when the id had
	/// no cached node.
	/// </summary>
	private void VariableManagerOnVariableInfoRemoved(object o, Guid guid)
	{
		if (_variableNodes.ContainsKey(guid))
		{
			var removedVariableNode = _variableNodes[guid];
			if (removedVariableNode.Parent is NTreeNode parentCatalogNode)
			{
				parentCatalogNode.Nodes.Remove(removedVariableNode);
			}

			if (_selectedNodes.Any(n =>
			{
				var variable = (BaseVariableInfo)n.Tag;
				return variable != null && variable.UniqueId == guid;
			}))
			{
				SelectedNodes = GetUiSelectedVariableNodes();
			}

			if (removedVariableNode.Tag is BaseVariableInfo removedVariable)
			{
				removedVariable.ReferencesChanged -= OnReferencesChanged;
			}

			_variableNodes.Remove(guid);
			removedVariableNode.Dispose();
		}

		CleanUpEmptyNetworkRoots();
	}
	
	/// <summary>
	/// A variable with an empty name cannot get a node; the exception reaches SetManager or the
	/// event handler that asked for the node.
	/// </summary>
	private NTreeNode CreateVariableNode(BaseVariableInfo variableInfo)
	{
		if (string.IsNullOrEmpty(variableInfo.NameVariable))
			throw new InvalidOperationException();

		return new NTreeNode
		{
			Text = variableInfo.NameVariable,
			Tag = variableInfo,
			Image = VariableTypeToImage(variableInfo.TypeVariable),
			ImageSize = new NSize(16, 16),
			TooltipInfo = new NTooltipInfo
			{
				CaptionText = variableInfo.NameVariable
			}
		};
	}

	/// <summary>
	/// Sint, Int and DInt share the integer icon, and any type not listed falls back to the boolean
	/// icon.
	/// </summary>
	private Image VariableTypeToImage(VariableType type) => type switch
	{
		VariableType.Bool => Resources.BooleanVariable_16,
		VariableType.Sint or VariableType.Int or VariableType.DInt => Resources.IntegerVariable_16,
		VariableType.Real => Resources.FloatVariable_16,
		VariableType.Array => Resources.ArrayVariable_16,
		_ => Resources.BooleanVariable_16
	};

	/// <summary>
	/// Tag holds the reference so that ScrollToReference can find the element when the node is
	/// used.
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
	/// An interface root is labelled "&lt;meta display name&gt;, &lt;ModbusMode&gt;, &lt;interface
	/// text&gt;" and carries the interface's id as its device id, which is how
	/// FindCatalogSectionAndAttachPopulatedNode finds it again.
	/// </summary>
	private static NTreeNode CreateCatalogInterfaceNode(VariableMetaType variableMetaType, IModbusProtocolInterfaceInfo rs485InterfaceInfo)
	{
		return CreateCatalogSectionNode(VariableCatalogSection.GetRoot(
			   $"{variableMetaType.GetDisplayName()}, {rs485InterfaceInfo.ModbusMode}, {rs485InterfaceInfo}", variableMetaType, rs485InterfaceInfo.UniqueId));
	}

	/// <summary>
	/// A remote slave device is labelled "Name,InterfaceType,Address"; any other device shows its
	/// Name, or its Mode when Name is null.
	/// </summary>
	private static NTreeNode CreateCatalogDeviceModelNode(VariableMetaType variableMetaType, IModbusDevice modbusDeviceModel)
	{
		var sdm = modbusDeviceModel as RemoteSlaveDeviceModel;
		return CreateCatalogSectionNode(VariableCatalogSection.GetRoot(
				sdm == null
					? modbusDeviceModel.Name ?? modbusDeviceModel.Mode.ToString()
					: $"{sdm.Name},{sdm.InterfaceType},{sdm.Address}",
				variableMetaType,
				modbusDeviceModel.UniqueId));
	}

	private static NTreeNode CreateCatalogSectionNode(VariableCatalogSection catalogSection)
	{
		return CreateCatalogNode(catalogSection.Name, catalogSection);
	}

	/// <summary>
	/// Catalog nodes are made non-selectable; together with the check in SelectedNodes, this keeps
	/// sections out of the selection.
	/// </summary>
	private static NTreeNode CreateCatalogNode(string name, object tag)
	{
		return new NTreeNode
		{
			Text = name,
			Selectable = false,
			Image = Resources.Open_16,
			Tag = tag
		};
	}

	/// <summary>
	/// Ids the manager does not resolve to a BaseVariableInfo are skipped. Visibility comes from
	/// the current filter before the node is attached, so a new variable that fails the filter is
	/// added hidden. The indexer overwrites any cached node with the same id.
	/// </summary>
	private void VariableManagerOnVariablesInfoAdded(object o, IEnumerable<Guid> enumerable)
	{
		foreach (var variableInfo in enumerable.Select(en => _variableManager.GetVariableDescriptor(en)).OfType<BaseVariableInfo>())
		{
			var variableInfoUniqueId = variableInfo.UniqueId;
			var node = CreateVariableNode(variableInfo);
			_variableNodes[variableInfoUniqueId] = node;

			node.Visible = IsNodeVisible(variableInfo);
			AttachNodeToTree(node);
			ExpandParentCatalogsIfAttachedToRoot(node);
		}
	}

	/// <summary>
	/// addAfterId moves on to each inserted id. A batch X, Y inserted after A therefore ends up as
	/// A, X, Y, both in the cache and under the catalog node.
	/// </summary>
	private void OnVariablesInfoInserted(IEnumerable<Guid> addedVariableIds, Guid addAfterId)
	{
		foreach (var variableInfo in addedVariableIds.Select(id => _variableManager.GetVariableDescriptor(id)).OfType<BaseVariableInfo>())
		{
			var variableInfoUniqueId = variableInfo.UniqueId;
			var node = CreateVariableNode(variableInfo);
			_variableNodes[variableInfoUniqueId] = node;
			_variableNodes.ChangeItemPosition(variableInfoUniqueId, addAfterId);

			node.Visible = IsNodeVisible(variableInfo);
			AttachVariableNodeToTreeAfter(node, addAfterId);
			ExpandParentCatalogsIfAttachedToRoot(node);
			addAfterId = variableInfoUniqueId;
		}
	}

	/// <summary>
	/// The new node is placed right after the old one before the old one is removed, so it takes
	/// the old position. The old node's selection flag is read first because removal disposes that
	/// node.
	/// </summary>
	private void OnVariableInfoReplaced(Guid oldVariableUid, Guid newVariableUid)
	{
		bool isSelected = _variableNodes[oldVariableUid].Selected;
		var variableInfo = _variableManager.GetVariableDescriptor(newVariableUid) as BaseVariableInfo;
		var node = CreateVariableNode(variableInfo);
		_variableNodes[newVariableUid] = node;
		_variableNodes.ChangeItemPosition(newVariableUid, oldVariableUid);
		
		node.Visible = IsNodeVisible(variableInfo);
		AttachVariableNodeToTreeAfter(node, oldVariableUid);
		ExpandParentCatalogsIfAttachedToRoot(node);
		VariableManagerOnVariableInfoRemoved(_variableManager, oldVariableUid);
		
		if (isSelected)
			node.Selected = true;
	}

	/// <summary>
	/// The cache order is updated first and then used as the reference. All variable nodes under
	/// the moved node's parent are detached and inserted at index 0 in reverse cache order, which
	/// puts them on top in cache order, above the sections. Example: siblings A, B, C with C moved
	/// after A give cache order A, C, B; the inserts are B, C, A, and the result reads A, C, B.
	/// </summary>
	private void VariableManagerOnVariablePositionChanged(Guid sourceVariableId, Guid insertAfterVariableId)
	{
		_variableNodes.ChangeItemPosition(sourceVariableId, insertAfterVariableId);
		if (!_view.VariablesView.TryFindNodeByTag<BaseVariableInfo>(varInfo => varInfo.UniqueId == sourceVariableId,
				out var nNode, out var baseInfo))
			return;

		var parentCatalogNode = (NTreeNode)nNode.Parent;
		var variableNodes = parentCatalogNode.Nodes.Cast<NTreeNode>().Where(n => n.Tag is BaseVariableInfo).ToList();
		foreach (var variableNode in variableNodes)
		{
			variableNode.RemoveFromParent(false);
		}
		
		var variableIds = variableNodes.Select(n => ((BaseVariableInfo)n.Tag).UniqueId).ToArray();
		variableNodes = _variableNodes.Where(kvp => variableIds.Contains(kvp.Key)).Select(kvp => kvp.Value).Reverse().ToList();

		foreach (var nodeToAdd in variableNodes)
		{
			parentCatalogNode.Nodes.Insert(0, nodeToAdd);
		}
	}
	
	/// <summary>
	/// Finds the moved section's parent node, which is the matching root when the section has no
	/// Parent. All section children are detached and re-added in the order the catalog now reports.
	/// Variable nodes stay where they are, so the sections come after them.
	/// </summary>
	private void CatalogOnSectionIndexChanged(VariableCatalogSection catalogSection)
	{
		if (!View.VariablesView.TryFindNodeByTag<VariableCatalogSection>(
				t => t.UniqueId == (catalogSection.Parent?.UniqueId ?? Guid.Empty) && t.VariableMetaType == catalogSection.VariableMetaType && t.DeviceId == catalogSection.DeviceId, out var parentNode, out var parentSection))
		{
			return;
		}

		var childSections = parentSection.UniqueId == Guid.Empty
			? _variableManager.Catalog.GetSections(t => t.Parent == null && t.VariableMetaType == parentSection.VariableMetaType && t.DeviceId == parentSection.DeviceId)
			: _variableManager.Catalog.GetChildren(parentSection);

		var sectionNodes = new List<NTreeNode>();
		foreach (var node in parentNode.Nodes.Cast<NTreeNode>().Where(n => n.Tag is VariableCatalogSection).ToList())
		{
			parentNode.Nodes.Remove(node);
			sectionNodes.Add(node);
		}

		foreach (var childSection in childSections)
		{
			var changedSectionNode = sectionNodes.SingleOrDefault(n => n.GetDataBoundItem<VariableCatalogSection>().UniqueId == childSection.UniqueId);
			if(changedSectionNode != null)
				parentNode.Nodes.Add(changedSectionNode);
		}
	}

	private void CatalogSectionOnRemoved(VariableCatalogSection catalogSection)
	{
		if (!View.VariablesView.TryFindNodeByTag<VariableCatalogSection>(t => t.UniqueId == catalogSection.UniqueId,
				out var nNode, out var catalog))
		{
			return;
		}

		// Afterwards, a device or interface root left without children by this removal is dropped
		// too.
		nNode.RemoveFromParent(true);
		CleanUpEmptyNetworkRoots();
	}

	private void CatalogSectionOnRenamed(VariableCatalogSection catalogSection)
	{
		if (!View.VariablesView.TryFindNodeByTag<VariableCatalogSection>(t => t.UniqueId == catalogSection.UniqueId,
				out var nNode, out var catalog))
		{
			return;
		}

		nNode.Text = catalogSection.Name;
	}

	/// <summary>
	/// AttachNodeToTree appends the new section under its parent section, or under the matching
	/// root when it has none; parents are then expanded so it shows.
	/// </summary>
	private void CatalogSectionOnCreated(VariableCatalogSection catalogSection)
	{
		var node = CreateCatalogSectionNode(catalogSection);
		AttachNodeToTree(node);
		ExpandParentCatalogs(node);
	}

	/// <summary>
	/// One handler serves both link events: AttachNodeToTree asks the catalog which section holds
	/// the variable now, and uses the root of its meta type and device when no section does.
	/// </summary>
	private void CatalogOnSectionVariableLinkChanged(VariableCatalogSection catalogSection, Guid varUniqueId)
	{
		if (!_variableNodes.TryGetValue(varUniqueId, out var nNode))
		{
			return;
		}

		AttachNodeToTree(nNode);
		ExpandParentCatalogs(nNode);
	}

	/// <summary>
	/// Inserts right after the anchor variable's node when that node is in the tree under a parent.
	/// Otherwise the node gets normal placement at the end of its section's variable block.
	/// </summary>
	private void AttachVariableNodeToTreeAfter(NTreeNode nodeToAdd, Guid pasteAfterVariableId)
	{
		View.VariablesView.TryFindNodeByTag<BaseVariableInfo>(info => info.UniqueId == pasteAfterVariableId, out var nodeAfterWhichInsert,
			out var _);
		if (nodeAfterWhichInsert?.Parent is NTreeNode parentCatalogNode)
		{
			int insertIndex = parentCatalogNode.Nodes.IndexOf(nodeAfterWhichInsert) + 1;
			parentCatalogNode.Nodes.Insert(insertIndex, nodeToAdd);
		}
		else
		{
			AttachNodeToTree(nodeToAdd);
		}
	}

	/// <summary>
	/// Places a variable node or a section node. A network variable first makes sure its device
	/// root exists. The target for a variable is the section whose VariableIds contain it;
	/// SingleOrDefault throws if two sections do. If no section does, the target is the root of its
	/// meta type and device, and a non-network variable uses a null device id. When no target node
	/// is found the node stays where it was.
	/// </summary>
	private void AttachNodeToTree(NTreeNode node)
	{
		var dataBoundItem = node.Tag;
		if (dataBoundItem is BaseVariableInfo baseVariableInfo)
		{
			Guid? deviceId = null;
			if (baseVariableInfo is INetworkVariableInfo networkVariableInfo)
			{
				deviceId = networkVariableInfo.VariableModel.DeviceModelInfo.UniqueId;
				FindCatalogSectionAndAttachPopulatedNode(networkVariableInfo);
			}

			Guid variableCatalogId = _variableManager.Catalog.GetSections().SingleOrDefault(s => s.VariableIds.Contains(baseVariableInfo.UniqueId))?.UniqueId ?? Guid.Empty;
			var variableMetaType = baseVariableInfo.MetaType;

			if (!_view.VariablesView.TryFindNodeByTag<VariableCatalogSection>(
					t => t.UniqueId == variableCatalogId && t.VariableMetaType == variableMetaType && t.DeviceId == deviceId,
					out var catalogNode, out var _))
			{
				return;
			}

			if (node.Parent is NTreeNode parentTreeNode)
			{
				parentTreeNode.Nodes.Remove(node);
			}

			// Keeps variables above subsections: children [v1, v2, S1] give index 2, just before
			// S1, and a section with no variables gives index 0.
			int insertIndex = catalogNode.Nodes.OfType<NTreeNode>().LastOrDefault(n => n.Tag is BaseVariableInfo) is { } lastVariableNode
				? catalogNode.Nodes.IndexOf(lastVariableNode) + 1
				: 0;

			catalogNode.Nodes.Insert(insertIndex, node);
		}

		dataBoundItem = node.Tag;
		// A section node is appended under its parent section, or under the matching root when it
		// has no parent.
		if (dataBoundItem is VariableCatalogSection catalogSection)
		{
			if (!_view.VariablesView.TryFindNodeByTag<VariableCatalogSection>(n => n.UniqueId == (catalogSection.Parent?.UniqueId ?? Guid.Empty) && n.VariableMetaType == catalogSection.VariableMetaType && n.DeviceId == catalogSection.DeviceId,
				out var parentCatalogNode, out var _))
			{
				return;
			}

			parentCatalogNode.Nodes.Add(node);
		}
	}

	private static IEnumerable<VariableReferenceFromDocument> GetReferences(BaseVariableInfo variable)
	{
		// Only references from documents are listed; other kinds are dropped by OfType.
		return variable.GetReferences().OfType<VariableReferenceFromDocument>();
	}

	/// <summary>
	/// Sets Visible on every cached node between Suspend and Resume, and hides a cached id the
	/// manager no longer resolves. With a non-empty filter, the catalogs above visible nodes are
	/// expanded. Clearing the filter leaves the expansion as it is.
	/// </summary>
	private void FilterNodes()
	{
		_view.VariablesView.Suspend();

		foreach (var varNode in _variableNodes)
		{
			bool isVisible = false;
			if (_variableManager.GetVariableDescriptor(varNode.Key) is BaseVariableInfo variable)
			{
				isVisible = IsNodeVisible(variable);
			}

			varNode.Value.Visible = isVisible;
		}

		if (!string.IsNullOrEmpty(_filterValue))
		{
			ExpandCatalogsForVisibleVariables();
		}

		_view.VariablesView.Resume();
		_view.VariablesView.Invalidate();
	}

	private void ExpandCatalogsForVisibleVariables()
	{
		foreach (var varNode in _variableNodes.Values.Where(node => node.Visible))
		{
			ExpandParentCatalogs(varNode);
		}
	}

	private void FireNodesCountChanged()
	{
		NodesCountChanged?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// Passes when either list is empty. Otherwise each new node's nearest section ancestor must
	/// give the same key as the first previously selected node's.
	/// </summary>
	private bool AreNodesFromSameCatalog(List<NTreeNode> newNodes)
	{
		if (newNodes.Count == 0 || _selectedNodes.Count == 0)
			return true;

		var selectedNodeCatalogKey = GetNodeCatalogSelectionKey(_selectedNodes[0]);
		return newNodes.All(node => Equals(GetNodeCatalogSelectionKey(node), selectedNodeCatalogKey));
	}

	/// <summary>
	/// Uses the nearest ancestor that is a section. A node with no section ancestor gets the empty
	/// key.
	/// </summary>
	private static CatalogSelectionKey GetNodeCatalogSelectionKey(NTreeNode node)
	{
		var parent = node.Parent as NTreeNode;

		while (parent != null)
		{
			if (parent.Tag is VariableCatalogSection catalogSection)
				return CatalogSelectionKey.From(catalogSection);

			parent = parent.Parent as NTreeNode;
		}

		return CatalogSelectionKey.AsEmpty();
	}

	private IEnumerable<NTreeNode> GetCatalogRootNodes()
	{
		return _view.VariablesView.Nodes.OfType<NTreeNode>().Where(node => node.Tag is VariableCatalogSection);
	}

	private static void ExpandParentCatalogs(NTreeNode node)
	{
		var parent = node.Parent as NTreeNode;

		while (parent != null)
		{
			parent.Expand();
			parent = parent.Parent as NTreeNode;
		}
	}

	/// <summary>
	/// Expands only when the node sits directly in a section whose UniqueId is Guid.Empty. A node
	/// placed in a subsection keeps the current expansion.
	/// </summary>
	private static void ExpandParentCatalogsIfAttachedToRoot(NTreeNode node)
	{
		if (node.Parent is not NTreeNode parent)
			return;

		if (parent.Tag is VariableCatalogSection { UniqueId: var uniqueId } && uniqueId == Guid.Empty)
		{
			ExpandParentCatalogs(node);
		}
	}

	/// <summary>
	/// The flag skips the selection notifies raised by deselecting, and SelectedNodes is then
	/// reassigned once from the view. The finally block resets the flag even if that throws.
	/// </summary>
	private void ClearSelectionIfHiddenBy(NTreeNode collapsingNode)
	{
		if (!_selectedNodes.Any())
			return;

		var hiddenNodes = _selectedNodes
			.Where(selectedNode => selectedNode.Tag is BaseVariableInfo && IsDescendantOf(selectedNode, collapsingNode))
			.ToList();

		if (!hiddenNodes.Any())
			return;

		_isUpdatingSelection = true;
		try
		{
			foreach (var hiddenNode in hiddenNodes)
			{
				hiddenNode.Selected = false;
			}

			SelectedNodes = GetUiSelectedVariableNodes();
		}
		finally
		{
			_isUpdatingSelection = false;
		}
	}

	/// <summary>
	/// Starts from the node's parent, so a node does not count as its own descendant.
	/// </summary>
	private static bool IsDescendantOf(NTreeNode node, NTreeNode parentNode)
	{
		var currentParent = node.Parent as NTreeNode;

		while (currentParent != null)
		{
			if (ReferenceEquals(currentParent, parentNode))
				return true;

			currentParent = currentParent.Parent as NTreeNode;
		}

		return false;
	}

	private List<NTreeNode> GetUiSelectedVariableNodes()
	{
        return _view.GetSelectedVariableNodes();
    }

	/// <summary>
	/// Covers only the current selection; DisposeTreeResources also detaches from every variable.
	/// </summary>
	private void UnregisterCurrentVariables()
	{
		foreach (var node in _selectedNodes)
		{
			if (node?.Tag is BaseVariableInfo variable)
			{
				variable.ReferencesChanged -= OnReferencesChanged;
			}
		}
	}

	/// <summary>
	/// Deselects everything in the view, reselects the stored nodes and reassigns the same list, so
	/// the references list and title are rebuilt. The flag keeps these changes from reaching the
	/// selection handler again, and Refresh redraws afterwards.
	/// </summary>
	private void RestorePreviousSelection()
	{
		void SelectPreviousNodes()
		{
			foreach (var node in _selectedNodes)
			{
				node.Selected = true;
			}
		}

		_isUpdatingSelection = true;
		try
		{
			ClearSelectedNodes();
			SelectPreviousNodes();
			SelectedNodes = _selectedNodes;
		}
		finally
		{
			_isUpdatingSelection = false;
			_view.VariablesView.Refresh();
		}
	}

	private void ClearSelectedNodes()
	{
		foreach (var node in _view.VariablesView.SelectedNodes.OfType<NTreeNode>())
		{
			node.Selected = false;
		}
	}

	/// <summary>
	/// Visible when the descriptor passes the filter and either no field is reported as matched or
	/// NameVariable is one of them. A match only in some other field hides the node.
	/// </summary>
	private bool IsNodeVisible(BaseVariableInfo variable)
	{
		using CommonVariableDescriptor descriptor = new CommonVariableDescriptor(variable);
		return descriptor.FilterByString(_filterValue) &&
			  (!descriptor.FilteredBy.Any() || descriptor.FilteredBy.Any(f => f.Equals(nameof(BaseVariableInfo.NameVariable))));
	}

	/// <summary>
	/// Leaves out remote slave devices and device instances, which get their own roots. Each
	/// interface is returned once, judged by UniqueId.
	/// </summary>
	internal static IEnumerable<IModbusProtocolInterfaceInfo> GetModbusProtocolInterfaces(IEnumerable<IModbusDevice> modbusDeviceInfos)
	{ 
		return modbusDeviceInfos.Where(deviceModel => deviceModel is not RemoteSlaveDeviceModel and not IDeviceInstance)
			.Select(deviceModel => deviceModel.GetInterfaceModel()).DistinctBy(item => item.UniqueId).ToList();
	}

	private IEnumerable<RemoteSlaveDeviceModel> GetRemoteDevices()
	{
		// Considers only variables whose runtime type is exactly RemoteNetworkVariableInfo, with
		// each device once.
		return GetModbusDevices(typeof(RemoteNetworkVariableInfo)).OfType<RemoteSlaveDeviceModel>().DistinctBy(remoteDevice => remoteDevice.UniqueId).ToList();
	}

	private IEnumerable<IModbusDevice> GetModbusDevices(Type networkVariableInfoType = null)
	{ 
		// The type test is an exact runtime-type match, so variables of derived types are not
		// included. Devices are deduplicated by UniqueId.
		return Variables.Where(v => networkVariableInfoType == null || v.GetType() == networkVariableInfoType).Cast<INetworkVariableInfo>().Select(nvi => nvi.VariableModel.DeviceModelInfo).DistinctBy(deviceInfo => deviceInfo.UniqueId);
	}

	/// <summary>
	/// Makes sure a root exists for a network variable's device before AttachNodeToTree searches
	/// for it; nothing happens when one already exists. Device instances and remote slave devices
	/// get a top-level device root. Any other device goes under its interface root, which is
	/// created when missing. A new device root is populated at once, which also places the cached
	/// variable nodes of that device.
	/// </summary>
	private void FindCatalogSectionAndAttachPopulatedNode(INetworkVariableInfo networkVariableInfo) 
	{
		var deviceModel = networkVariableInfo.VariableModel.DeviceModelInfo;
		var variableInfo = (BaseVariableInfo)networkVariableInfo;

		VariableMetaType variableMetaType = variableInfo.MetaType;

		if (View.VariablesView.TryFindNodeByTag<VariableCatalogSection>(vsc => vsc.DeviceId == deviceModel.UniqueId && vsc.UniqueId == Guid.Empty, out var nodeWithSection, out var catalog))
		{
			return;
		}

		if (deviceModel is IDeviceInstance || deviceModel is RemoteSlaveDeviceModel)
		{
			var rootNode = CreateCatalogDeviceModelNode(variableMetaType, deviceModel);
			View.VariablesView.Nodes.Add(rootNode);
			PopulateCatalogRootNode(rootNode);
				
			return;
		} 

		if (deviceModel is RemoteSlaveDeviceModel || deviceModel.GetInterfaceModel() is not { } modbusProtocolInterface)
		{
			return;
		}
			
		if (!View.VariablesView.TryFindNodeByTag<VariableCatalogSection>(vsc => vsc.DeviceId == modbusProtocolInterface.UniqueId && vsc.UniqueId == Guid.Empty, out var interfaceNode, out _))
		{
			interfaceNode = CreateCatalogInterfaceNode(variableMetaType, modbusProtocolInterface);
			View.VariablesView.Nodes.Add(interfaceNode);
		}

		if (!View.VariablesView.TryFindNodeByTag<VariableCatalogSection>(vsc => vsc.DeviceId == deviceModel.UniqueId && vsc.UniqueId == Guid.Empty, out var deviceModelNode, out _))
		{
			var node = CreateCatalogDeviceModelNode(variableMetaType, deviceModel);
			interfaceNode.Nodes.Add(node);
			PopulateCatalogRootNode(node);
		}
	}

	/// <summary>
	/// Заполняет ветвь каталога для переданной ветви каталога
	/// </summary>
	private void PopulateCatalogSectionNode(NTreeNode catalogSectionNode)
	{
		var catalogSection = catalogSectionNode.GetDataBoundItem<VariableCatalogSection>();

		foreach (var varId in catalogSection.VariableIds)
		{
			if (_variableNodes.TryGetValue(varId, out var variableNode))
			{
				catalogSectionNode.Nodes.Add(variableNode);
			}
		}

		foreach (var childSection in _variableManager.Catalog.GetChildren(catalogSection))
		{
			var childSectionNode = CreateCatalogSectionNode(childSection);
			catalogSectionNode.Nodes.Add(childSectionNode);

			PopulateCatalogSectionNode(childSectionNode);
		}
	}


	/// <summary>
	/// Releases the subscriptions and nodes but keeps _variableManager and the view attached.
	/// </summary>
	public void Dispose()
	{
		DisposeTreeResources();
    }

	/// <summary>
	/// Detaches ReferencesChanged from every variable, not just the selected ones. It then removes
	/// every manager and catalog handler that SetManager added, and finally disposes each cached
	/// node with its context menu and empties the cache. The view's node collections are not
	/// cleared here; ClearManager does that itself.
	/// </summary>
	private void DisposeTreeResources()
	{
		UnregisterCurrentVariables();
		foreach (var variable in Variables)
			variable.ReferencesChanged -= OnReferencesChanged;

		if (_variableManager != null)
		{
			_variableManager.VariablesInfoAdded -= VariableManagerOnVariablesInfoAdded;
			_variableManager.VariablesInfoInserted -= OnVariablesInfoInserted;
			_variableManager.VariableInfoReplaced -= OnVariableInfoReplaced;
			_variableManager.VariableInfoRemoved -= VariableManagerOnVariableInfoRemoved;
			_variableManager.VariablePositionChanged -= VariableManagerOnVariablePositionChanged;

			_variableManager.Catalog.SectionVariableLinkAdded -= CatalogOnSectionVariableLinkChanged;
			_variableManager.Catalog.SectionVariableLinkRemoved -= CatalogOnSectionVariableLinkChanged;
			_variableManager.Catalog.SectionCreated -= CatalogSectionOnCreated;
			_variableManager.Catalog.SectionRenamed -= CatalogSectionOnRenamed;
			_variableManager.Catalog.SectionRemoved -= CatalogSectionOnRemoved;
			_variableManager.Catalog.SectionIndexChanged -= CatalogOnSectionIndexChanged;
		}

		foreach (var node in _variableNodes.Values)
		{
			node.ContextMenu?.Dispose();
			node.Dispose();
		}
		_variableNodes.Clear();
	}
}

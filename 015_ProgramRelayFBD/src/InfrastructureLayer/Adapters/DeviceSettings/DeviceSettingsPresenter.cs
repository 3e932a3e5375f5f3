/*
 * Drives the device-settings dialog. It builds node containers lazily through a components
 * provider and reacts to tree notifications. On a click it shows the container's controls through
 * ViewModel. On a leave notification it validates the selected nodes and can cancel the
 * notification. It also shows context menus. On form closing it commits pending edits and then
 * validates every node. The tree node collection starts empty and must be supplied through
 * SetTreeNodeCollection before the handlers see any nodes. A validation failure is handled by the
 * device family's VersionContainers value: 0 and 1 block, 2 lets the user override, and other
 * values throw.
 */
using MVP;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.DeviceSettings;
using ProgramRelayFBD.ApplicationLayer.Series200;
using ProgramRelayFBD.ApplicationLayer.Series200.DeviceSettings;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Interfaces;
using ProgramRelayFBD.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;

public sealed class DeviceSettingsPresenter : BaseViewModel, IDeviceSettingsPresenter, IDisposable
{
    #region private fields

    private const int MouseNotifyCode = 11;
    private const int LeaveMouseNotifyCode = 12;
    private const int ContextMenuNotifyCode = 17;

    private readonly CancellationTokenSource _cancellationTokenSource = new();
    private readonly FormPresenter _mainPresenter;
    private readonly IReadParametersService _readParametersService;
    private readonly IDeviceSettingComponentsProvider _componentsFacade;
    private readonly List<DeviceDescription> _moduleDescriptions;
    private readonly Device _device;

    private readonly DrawingDocument _projectDocument;

    /// <summary>
    /// Если не ленивый, то листы приложения CLR начинает падать при открытии
    /// </summary>
    private readonly Lazy<List<INodeContainer>> _lazyNodeContainers;

    private Nevron.UI.WinForm.Controls.NTreeNodeCollection _nodeCollection;

    /// <summary>
    /// Captured on the constructing thread. Validation messages in the tree handler are queued to
    /// it rather than shown inline, so the handler sets Cancel and returns first.
    /// </summary>
    private readonly SynchronizationContext? _syncContext;

    /// <summary>
    /// Makes Dispose a no-op after the first call.
    /// </summary>
    private bool _disposed;

    #endregion

    public DeviceSettingsPresenter(FormPresenter mainPresenter, IEnumerable<DeviceDescription> moduleDescriptions,
        Func<DeviceSettingsPresenter, IDeviceSettingComponentsProvider> componentsFacadeFactory, IReadParametersService readParametersService)
    {
        if (componentsFacadeFactory == null)
            throw new ArgumentNullException(nameof(componentsFacadeFactory));

        _mainPresenter = mainPresenter;
        _readParametersService = readParametersService;
        // The descriptions are copied once, so later changes to the source sequence are not seen
        // by AddDeviceModuleElements.
        _moduleDescriptions = moduleDescriptions.ToList();
        // This is an empty placeholder until SetTreeNodeCollection replaces it, so tree queries
        // before then find no nodes.
        _nodeCollection = new();

        _device = mainPresenter.View.Device;
        _projectDocument = mainPresenter.View.GetProjectDocument();

        // The factory is handed this presenter before ViewModel and the lazy containers are
        // assigned. A null provider is rejected with InvalidOperationException.
        _componentsFacade = componentsFacadeFactory(this) ?? throw new InvalidOperationException();

        _lazyNodeContainers = new(() => _componentsFacade.CreateNodeContainers().ToList());

        _syncContext = SynchronizationContext.Current;

        // The Read button is hidden for device families whose VersionContainers is 2.
        ViewModel = new()
        {
            ReadButtonVisible = mainPresenter.GetDeviceDescription().DeviceFamily.VersionContainers != 2
        };
    }

    public DeviceSettingsViewModel ViewModel { get; }

    #region event handlers

    internal void HandleTreeInterfacesItemNotify(Nevron.UI.WinForm.Controls.NLightUIItemNotifyData data,
        IEnumerable<Nevron.UI.WinForm.Controls.NTreeNode> selectedNodes, IWin32Window owner)
    {
        switch (data.NotifyCode)
        {
            case MouseNotifyCode:
                // Clicking a node first activates its container if the container supports
                // activation, then shows the container's top and main controls. Read is enabled
                // only when the container has a model with at least one parameter that is not
                // write-only.
                if (data.Sender is TreeNodeEx { ParamsContainer: var container })
                {
                    if (container is Jalmenex.General.Interfaces.IActivatedView activatedTopView)
                        activatedTopView.OnActivatedView();

                    ViewModel.CurrentTopContent = container.TopControl;
                    ViewModel.CurrentMainContent = container.Content;
                    var moduleInfo = container.GetModelInfo();

                    ViewModel.ReadButtonEnabled = moduleInfo is not null
                        && moduleInfo.GetDeviceParameters(new DeviceParameterFactory())
                            .Any(item => item.WriteOnly is false);
                }
                break;
            case ContextMenuNotifyCode:
                // A new menu is built on each request from the node's own commands, and only for
                // nodes that have at least one command.
                if (data.Sender is TreeNodeEx { ContextCommands.Count: > 0 } node)
                    using (var menu = new Nevron.UI.WinForm.Controls.NContextMenu())
                    {
                        var commands = node.ContextCommands;
                        menu.Commands.AddRange(commands.ToArray());
                        menu.Show(Cursor.Position);
                        menu.Commands.Clear();
                    }
                break;
            case LeaveMouseNotifyCode:
                {
                    // Throws InvalidCastException if the sender is not a TreeNodeEx.
                    var treeNodeEx = (TreeNodeEx)data.Sender;

                    var selectedNodeList = selectedNodes.ToList();

                    // Only selected nodes that still belong to this presenter's collection are
                    // validated.
                    var selectedNodesFromTree = _nodeCollection.GetAllTreeNodes().Intersect(selectedNodeList).OfType<TreeNodeEx>();

                    foreach (var selectedNode in selectedNodesFromTree)
                    {
                        // Each failing node cancels the notification and queues its own message,
                        // because result is declared per iteration. For example, two failing nodes
                        // in family 0 or 1 give two OK messages.
                        var result = selectedNode.ParamsContainer.ValidateData();
                        if (result.IsSuccessful is false)
                        {
                            switch (_projectDocument.DeviceDescription.DeviceFamily.VersionContainers)
                            {
                                case 0:
                                case 1:
                                    data.Cancel = true;
                                    _syncContext.Post(_ => _mainPresenter.ShowMessage(result.Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, owner), null);
                                    continue;
                                case 2:
                                    {
                                        // If the user chooses OK, the views of the previously
                                        // selected nodes are deactivated and the sender node is
                                        // selected. Cancel leaves the selection as it was. The
                                        // notification is cancelled in both cases.
                                        _syncContext.Post(_ =>
                                        {
                                            var dialogResult = _mainPresenter.ShowMessage(result.Message, MessageBoxButtons.OKCancel, JalmenexSystemImages.Exclamation, owner);
                                            if (dialogResult == DialogResult.OK)
                                            {
                                                HideViews(selectedNodeList);
                                                treeNodeEx.Selected = true;
                                            }
                                        }, null);
                                        data.Cancel = true;
                                        continue;
                                    }
                                default:
                                    throw new NotSupportedException();
                            }
                        }
                    }
                }
                break;
        }
    }

    internal void HandleFormClosing(FormClosingEventArgs e, IWin32Window owner)
    {
        try
        {
            // A commit failure cancels the close and shows the exception details, but validation
            // below still runs.
            CommitNodeContainerChanges();
        }
        catch (Exception err)
        {
            e.Cancel = true;
            ShowErrorMessageWithDetails(err, owner);
        }

        var selectedTreeNodeExs = _nodeCollection.GetAllTreeNodes().OfType<TreeNodeEx>();

        // Validation stops at the first failing node. In family 0 or 1 the close is cancelled. In
        // family 2, choosing OK lets the close go ahead without checking the remaining nodes, so
        // with two failing nodes only one prompt appears.
        foreach (var treeNodeEx in selectedTreeNodeExs)
        {
            var result = treeNodeEx.ParamsContainer.ValidateData();
            if (result.IsSuccessful is false)
            {
                switch (_projectDocument.DeviceDescription.DeviceFamily.VersionContainers)
                {
                    case 0:
                    case 1:
                        {
                            e.Cancel = true;
                            _mainPresenter.ShowMessage(result.Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, owner);
                            return;
                        }
                    case 2:
                        {
                            var dialogResult = _mainPresenter.ShowMessage(result.Message, MessageBoxButtons.OKCancel, JalmenexSystemImages.Exclamation, owner);
                            if (dialogResult != DialogResult.OK)
                            {
                                e.Cancel = true;
                                return;
                            }
                        }

                        return;
                    default:
                        throw new NotSupportedException();
                }
            }
        }
    }

    #endregion

    internal IEnumerable<IDisposable> RegisterEventHandlers()
    {
        // Returns the provider's subscriptions when it implements IEventHandlerSubscriber, and an
        // empty sequence otherwise. Nothing in this class disposes the returned objects.
        return (_componentsFacade as IEventHandlerSubscriber)?.RegisterEventHandlers() ?? Enumerable.Empty<IDisposable>();
    }

    #region internal methods

    internal void SetTreeNodeCollection(Nevron.UI.WinForm.Controls.NTreeNodeCollection treeNodeCollection)
    {
        _nodeCollection = treeNodeCollection ?? throw new ArgumentNullException(nameof(treeNodeCollection));
    }

    internal Nevron.UI.WinForm.Controls.NTreeNode? GetTreeNodeFromContainer<T>()
        where T : INodeContainer
    {
        // Forces creation of the node containers. Returns null when no container of type T exists.
        var deviceInterfacesContainer = _lazyNodeContainers.Value.OfType<T>().FirstOrDefault();

        return deviceInterfacesContainer?.GetTreeNode();
    }

    internal IEnumerable<INodeContainer> GetNodeContainers()
    {
        return _lazyNodeContainers.Value;
    }

    public Task ReadParametersAsync(Nevron.UI.WinForm.Controls.NTreeNode selectedNode)
    {
        return _readParametersService.ReadByTreeNode(selectedNode as TreeNodeEx, _device, this);
    }

    /// <summary>
    /// Flattens the tree into its top-level models while rebuilding each model's children from the
    /// models beneath it. A node with a model collects its subtree's models into its children list
    /// and is then yielded. A node without a model passes its subtree's models up instead. For
    /// example, a plain node P holding model A, which holds model B, yields only A, with A's
    /// children reset to [B]. Children are changed only as the sequence is enumerated.
    /// </summary>
    internal static IEnumerable<IModelInfo?> GetInterfaceModels(IEnumerable nodes)
    {
        foreach (Nevron.UI.WinForm.Controls.NTreeNode node in nodes)
        {
            var moduleInfo = node is TreeNodeEx treeNodeEx ? treeNodeEx.ParamsContainer.GetModelInfo() : null;

            var moduleInfoChildren = moduleInfo is not null ? moduleInfo.GetModelChildren() : Array.Empty<IModelInfo>();

            // A model that reports null children is treated as an error.
            if (moduleInfoChildren is null)
                throw new InvalidOperationException(Resources.CannotGetModels);

            // A writable children list is rebuilt from scratch on every enumeration. With a
            // read-only list, the models found below the node are dropped: they are neither added
            // nor yielded.
            if (moduleInfoChildren.IsReadOnly is false)
                moduleInfoChildren.Clear();

            foreach (var moduleInterface in GetInterfaceModels(node.Nodes))
            {
                if (moduleInfo is null)
                    yield return moduleInterface;
                else if (moduleInfoChildren.IsReadOnly is false)
                    moduleInfoChildren.Add(moduleInterface);
            }

            if (moduleInfo is not null)
                yield return moduleInfo;
        }
    }

    internal IEnumerable<IModelInfo?> GetAllModelInfos()
    {
        // This is a lazy query over every node from GetAllTreeNodes, keeping only non-null models
        // of TreeNodeEx nodes. It reflects the tree at the time it is enumerated.
        return _nodeCollection.GetAllTreeNodes().Select(item => item is TreeNodeEx treeNodeEx ? treeNodeEx.ParamsContainer.GetModelInfo() : null)
            .Where(item => item is not null);
    }

    /// <summary>
    /// Проверка что пользователь внес изменения в дерево устройств
    /// </summary>
    internal bool IsRootContainersModified()
    {
        // If the containers were never built, nothing can have been edited. Returning early also
        // avoids building them just to check.
        if (_lazyNodeContainers.IsValueCreated is false)
            return false;

        var interfaceContainer = _lazyNodeContainers.Value.OfType<DeviceInterfacesContainer>().FirstOrDefault();
        var modulesContainer = _lazyNodeContainers.Value.OfType<DeviceModulesContainer>().FirstOrDefault();

        return interfaceContainer is not null && interfaceContainer.IsModified
               || modulesContainer is not null && modulesContainer.IsModified;
    }

    internal Nevron.UI.WinForm.Controls.NTreeNode? GetSelectedTreeNode()
    {
        // Returns the first selected TreeNodeEx, or null when none is selected.
        return _nodeCollection.GetAllTreeNodes().OfType<TreeNodeEx>().FirstOrDefault(item => item.Selected);
    }

    #endregion

    public void Dispose()
    {
        if (_disposed)
            return;

        // Containers are disposed only if they were built, so disposing never triggers their
        // creation. The provider's modules are released regardless.
        if (_lazyNodeContainers.IsValueCreated)
        {
            foreach (var nodeContainer in _lazyNodeContainers.Value)
                nodeContainer.Dispose();
        }

        _componentsFacade.DisposeModules();

        _cancellationTokenSource.Dispose();
        _disposed = true;
    }

    internal void AddDeviceModuleElements(IDeviceModuleModelInfo moduleInfo)
    {
        // The description is matched by Dev against the module's HardwareDev, ignoring case. When
        // none matches, null is passed on.
        var moduleDescription =
            _moduleDescriptions.FirstOrDefault(item => string.Equals(item.Dev, moduleInfo.HardwareDev, StringComparison.OrdinalIgnoreCase));

        _mainPresenter.AddDeviceModuleElements(moduleInfo, moduleDescription);
    }

    internal bool RemoveDeviceModuleElements(IDeviceModuleModelInfo moduleInfo)
    {
        var removeDeviceExtensionService = new RemoveDeviceExtensionService();

        // Reads the project document from the view again instead of using the one cached at
        // construction.
        return removeDeviceExtensionService.RemoveFromProject(moduleInfo, _mainPresenter.View.GetProjectDocument());
    }

    internal T GetElement<T>(Guid elementId)
    {
        // The cast goes through object so any T compiles. An element of another type throws
        // InvalidCastException.
        return (T)(object)_projectDocument.ActiveLayer.GetChildFromUniqueId(elementId);
    }

    internal IEnumerable<Nevron.UI.WinForm.Controls.NTreeNode> GetTreeNodes()
    {
        // Forces creation of the node containers before the provider builds tree nodes from them.
        return _componentsFacade.GetTreeNodes(_lazyNodeContainers.Value);
    }

    internal IEnumerable<IInterfaceModule> GetModuleInterfaces()
    {
        return _componentsFacade.GetModuleInterfaces();
    }

    internal void CreateDefaultComponents()
    {
        _componentsFacade.CreateDefaultComponents();
    }

    internal void CommitNodeContainerChanges()
    {
        // ToList gathers every container before any Commit runs, so no commit happens while the
        // tree is still being enumerated.
        var commitUserChange =
            _nodeCollection.GetAllTreeNodes().OfType<TreeNodeEx>().Select(item => item.ParamsContainer).ToList().OfType<ICommitUserChanges>();

        foreach (var commit in commitUserChange) commit.Commit();
    }

    internal void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner)
    {
        _mainPresenter.ShowErrorMessageWithDetails(exception, owner);
    }

    internal void ShowView(IDeviceSetingsView view, IWin32Window owner)
    {
        view.ShowDialog(this, owner);
    }

    #region Реализация IDeviceSettingsPresenter

    public void DisableReadButton()
    {
        ViewModel.ReadButtonEnabled = false;
    }

    public void EnableReadButton()
    {
        ViewModel.ReadButtonEnabled = true;
    }

    #endregion

    #region private methods

    internal static void HideViews(IEnumerable<Nevron.UI.WinForm.Controls.NTreeNode> treeNodes)
    {
        // This is the counterpart to the activation in the click handler: each container of the
        // given nodes that implements IActivatedView is deactivated.
        var activatedModels =
            treeNodes.OfType<TreeNodeEx>().Select(item => item.ParamsContainer).OfType<Jalmenex.General.Interfaces.IActivatedView>();
        foreach (var activated in activatedModels)
            activated.OnDeactivatedView();
    }

    #endregion
}

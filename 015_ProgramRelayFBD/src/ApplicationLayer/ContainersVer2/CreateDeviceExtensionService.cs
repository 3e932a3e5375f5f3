/*
 * CreateModel gets a slot from the free-slot service and builds the model from the target's device
 * description. It then adds the model to the project settings and adds its tree node under
 * ownerNode, which it expands. CreateModelNodes only rebuilds nodes for models that already exist,
 * without touching the repository. Both paths go through AddModelNode, which attaches the context
 * commands built with the single shared swap service.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Ставит модуль расширения в первый свободный слот: модель попадает в настройки проекта, а ее
/// узел с командами сдвига и удаления - под узел модулей расширения.
/// </summary>
public sealed class CreateDeviceExtensionService
{
    private readonly FindFreeExtensionSlotService _findFreeExtensionSlotService;
    private readonly SwapDeviceExtensionSlotsService _swapDeviceExtensionSlotsService;
    private readonly IDeviceExtensionComponentsProvider _componentsProvider;
    private readonly DeviceExtensionNodeContextCommandsFactory _contextCommandsFactory;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

    public CreateDeviceExtensionService(FindFreeExtensionSlotService findFreeExtensionSlotService,
        SwapDeviceExtensionSlotsService swapDeviceExtensionSlotsService,
        IDeviceExtensionComponentsProvider componentsProvider,
        DeviceExtensionNodeContextCommandsFactory contextCommandsFactory,
        IProjectSettingsModelRepository projectSettingsModelRepo)
    {
        // Dependencies are not checked for null here.
        _findFreeExtensionSlotService = findFreeExtensionSlotService;
        _swapDeviceExtensionSlotsService = swapDeviceExtensionSlotsService;
        _componentsProvider = componentsProvider;
        _contextCommandsFactory = contextCommandsFactory;
        _projectSettingsModelRepo = projectSettingsModelRepo;
    }

    /// <summary>
    /// Все слоты заняты - <see cref="OverflowException"/>.
    /// </summary>
    public IDeviceModuleModelInfo CreateModel(IDeviceTarget target, NTreeNode ownerNode)
    {
        // The slot is taken before anything is stored, so a failure in GetFreeSlot leaves the
        // settings and the tree unchanged.
        var model = new DeviceExtensionModel(_findFreeExtensionSlotService.GetFreeSlot(), target.GetDeviceDescription());
        _projectSettingsModelRepo.Add(model);
        AddModelNode(model, ownerNode);
        // Expanding the owner makes the new module node visible at once.
        ownerNode.Expand();
        return model;
    }

    public void CreateModelNodes(IEnumerable<IDeviceModuleModelInfo> models, NTreeNode ownerNode)
    {
        // Sorting by slot makes the tree follow slot order whatever the input order is, e.g. slots
        // 3, 1, 2 are added as 1, 2, 3.
        foreach (var model in models.OrderBy(item => item.SlotNumber))
            AddModelNode(model, ownerNode);
    }

    private void AddModelNode(IDeviceModuleModelInfo model, NTreeNode ownerNode)
    {
        var node = _componentsProvider.CreateModuleModelTreeNode(model);
        // Only TreeNodeEx nodes can carry context commands; other node types are added without
        // them.
        if (node is TreeNodeEx nodeEx)
            nodeEx.ContextCommands.AddRange(_contextCommandsFactory.CreateDeviceExtensionNodeContextComands(node, _swapDeviceExtensionSlotsService));
        // The node goes into the tree after its commands are attached.
        ownerNode.Nodes.Add(node);
    }
}

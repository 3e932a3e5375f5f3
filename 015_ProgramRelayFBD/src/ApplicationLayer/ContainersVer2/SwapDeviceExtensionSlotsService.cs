/*
 * Moves expansion modules between slots by changing the slot numbers on their models, which are
 * keyed by the tree node's parameter container. Moving up swaps with the module in the next slot
 * and needs one to be there. Moving down needs a slot above 0 and swaps with the module in the
 * previous slot if there is one. Each Can method checks the same condition its move method would
 * otherwise throw on.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Двигает модуль расширения по слотам: вверх - на следующий слот, меняясь с модулем, который его
/// занимает; вниз - на предыдущий, меняясь с его модулем, если он есть. Слоты считаются с нуля.
/// </summary>
public sealed class SwapDeviceExtensionSlotsService
{
    private readonly IDictionary<INodeContainer, IDeviceModuleModelInfo> _models;

    public SwapDeviceExtensionSlotsService(IDictionary<INodeContainer, IDeviceModuleModelInfo> models)
    {
        _models = models ?? throw new ArgumentNullException(nameof(models));
    }

    public bool CanUpSlotDeviceExtension(NTreeNode node)
    {
        // A module can move up only into an occupied slot. Example: with modules in slots 0 and 1,
        // the one in slot 1 cannot move up.
        return FindModel(node) is { } model && FindBySlot(model.SlotNumber + 1) != null;
    }

    public bool CanDownSlotDeviceExtension(NTreeNode node)
    {
        return FindModel(node) is { SlotNumber: > 0 };
    }

    public void UpSlotDeviceExtension(NTreeNode node)
    {
        var model = FindModel(node) ?? throw new InvalidOperationException(nameof(node));
        var next = FindBySlot(model.SlotNumber + 1) ?? throw new InvalidOperationException(Properties.Resources.SlotCountOverflow);
        // The neighbour takes the old slot before the increment. Example: model in slot 2,
        // neighbour in slot 3 → the neighbour gets 2, the model gets 3.
        next.SlotNumber = model.SlotNumber;
        model.SlotNumber++;
    }

    public void DownSlotDeviceExtension(NTreeNode node)
    {
        var model = FindModel(node) ?? throw new InvalidOperationException(nameof(node));
        if (model.SlotNumber == 0)
            throw new InvalidOperationException(nameof(node));
        var previous = FindBySlot(model.SlotNumber - 1);
        // With the previous slot empty, the model simply moves down and leaves its old slot empty.
        if (previous != null)
            previous.SlotNumber = model.SlotNumber;
        model.SlotNumber--;
    }

    private IDeviceModuleModelInfo FindModel(NTreeNode node)
    {
        // A node that is not a TreeNodeEx, has no container, or whose container is not in the
        // dictionary gives null, so both Can methods answer false.
        return node is TreeNodeEx { ParamsContainer: { } container } && _models.TryGetValue(container, out var model) ? model : null;
    }

    private IDeviceModuleModelInfo FindBySlot(uint slot)
    {
        // If several models share a slot number, the first one the dictionary yields is taken.
        return _models.Values.FirstOrDefault(item => item.SlotNumber == slot);
    }
}

/*
 * Picks an unused extension slot number for a device, from the slot numbers its installed modules
 * already occupy.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public class FindFreeExtensionSlotService
{
    private readonly DeviceDescription _deviceDescription;
    private readonly IEnumerable<IDeviceModuleModelInfo> _deviceExtentions;

    public FindFreeExtensionSlotService(DeviceDescription deviceDescription, IEnumerable<IDeviceModuleModelInfo> deviceExtentions)
    {
        _deviceDescription = deviceDescription;
        _deviceExtentions = deviceExtentions;
    }

    public uint GetFreeSlot()
    {
        var slotCount = (uint)_deviceDescription.ExtensionSlotCount;
        // GetFreeIndex receives the occupied slot numbers with the device's slot count as its
        // bound. When it reports no free index, an OverflowException is thrown, with the slot
        // count placed into the resource message.
        if (_deviceExtentions.Select(item => item.SlotNumber).GetFreeIndex(out var freeIndex, slotCount))
        {
            return freeIndex;
        }

        throw new OverflowException(string.Format(Properties.Resources.SlotCountOverflow, slotCount));
    }
}

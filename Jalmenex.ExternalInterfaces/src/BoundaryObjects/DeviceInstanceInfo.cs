using System;

namespace Jalmenex.ExternalInterfaces.BoundaryObjects
{
    /// <summary>
    /// The device instance, main device or extension module, that a model is made for, and its
    /// slot; -1 stands for the main device.
    /// </summary>
    public readonly struct DeviceInstanceInfo
    {
        public DeviceInstanceInfo(Guid deviceInstanceUId, int slotNumber)
        {
            DeviceInstanceUId = deviceInstanceUId;
            SlotNumber = slotNumber;
        }

        public Guid DeviceInstanceUId { get; }

        public int SlotNumber { get; }

        public static implicit operator DeviceInfo(DeviceInstanceInfo info) => new DeviceInfo(info.SlotNumber, info.DeviceInstanceUId);
    }
}

using System;

namespace Jalmenex.ExternalInterfaces.BoundaryObjects
{
    /// <summary>
    /// Identifies the device, or the slot of a module, that a model is made for; -1 stands for the
    /// device itself.
    /// </summary>
    public readonly struct DeviceInfo
    {
        public DeviceInfo(int slotNumber)
        {
            SlotNumber = slotNumber;
            DeviceInstanceUId = Guid.Empty;
        }

        public DeviceInfo(int slotNumber, Guid deviceInstanceUId)
        {
            SlotNumber = slotNumber;
            DeviceInstanceUId = deviceInstanceUId;
        }

        public int SlotNumber { get; }

        /// <summary>
        /// The device instance the model belongs to; Guid.Empty when only the slot is known.
        /// </summary>
        public Guid DeviceInstanceUId { get; }

        public static implicit operator DeviceInfo(int slotNumber) => new DeviceInfo(slotNumber);
    }
}

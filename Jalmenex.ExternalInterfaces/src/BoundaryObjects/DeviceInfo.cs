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
        }

        public int SlotNumber { get; }

        public static implicit operator DeviceInfo(int slotNumber) => new DeviceInfo(slotNumber);
    }
}

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Tree node of an interface that takes a slot; it is told when slots are taken and freed.
    /// </summary>
    public interface IDeviceInterfaceNodeContainer
    {
        int SlotNumber { get; }

        bool IsSlotNumberFixed { get; }

        void NotifyOnSlotOccupied(int slotNumber);

        void NotifyOnSlotReleased(int slotNumber);
    }
}

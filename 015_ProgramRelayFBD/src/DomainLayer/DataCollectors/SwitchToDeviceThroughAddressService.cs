/*
 * Reaches each device as a copy of the head device whose address is offset by the slot number; the
 * head device itself comes back unchanged.
 */
namespace ProgramRelayFBD.DomainLayer.DataCollectors
{
    internal sealed class SwitchToDeviceThroughAddressService : BaseSwitchToEachDeviceService
    {
        public SwitchToDeviceThroughAddressService(Device mainDevice)
            : base(mainDevice)
        {
        }

        public override Device SwitchToHeadDevice()
        {
            return _mainDevice;
        }

        public override IDevice SwitchToDevice(uint slotNumber, string name)
        {
            var device = (Device)this._mainDevice.Clone();
            // Example: a head at address 5 and slot 3 give a copy addressed 8.
            device.AddressDevice = (int)(this._mainDevice.AddressDevice + (long)(ulong)slotNumber);
            return device;
        }
    }
}

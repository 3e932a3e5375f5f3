/*
 * Selects a device by writing its slot number, or "0" for the head, into one shared selection
 * parameter through the head device's connection. The latest successful write decides which device
 * that connection reaches, and a failed write yields null instead of a device.
 */
namespace ProgramRelayFBD.DomainLayer.DataCollectors
{

    internal sealed class SwitchToDeviceThroughDSelService : BaseSwitchToEachDeviceService
    {
        private readonly Parameter _dSel;

        public SwitchToDeviceThroughDSelService(Device mainDevice, Parameter dSel)
            : base(mainDevice)
        {
            _dSel = dSel;
        }

        public override Device SwitchToHeadDevice()
        {
            _dSel.Value = "0";
            if (!_mainDevice.OpenAndWrite(_dSel))
            {
                return null;
            }

            return _mainDevice;
        }

        public override IDevice SwitchToDevice(uint slotNumber, string name)
        {
            _dSel.Value = slotNumber.ToString();
            if (!_mainDevice.OpenAndWrite(_dSel))
            {
                return null;
            }

            return (Device)_mainDevice.Clone();
        }
    }
}

/*
 * Switches between the main device and its slot modules. A slot request gets a module proxy made
 * by the main device with the stored encoding, and the head device is the main device itself.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Helper;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2
{
    internal sealed class SwitchToContainerPrmDevice : BaseSwitchToEachDeviceService
    {
        private readonly int _encoding;
        public SwitchToContainerPrmDevice(Device mainDevice, int encoding) : base(mainDevice)
        {
            _encoding = encoding;
        }

        public override IDevice SwitchToDevice(uint slotNumber, string name)
            => _mainDevice.CreateDevicePrmProxy(slotNumber, name, _encoding);

        public override Device SwitchToHeadDevice()
            => _mainDevice;
    }
}

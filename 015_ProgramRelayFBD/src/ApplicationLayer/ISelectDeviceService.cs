/*
 * Selects a device description among all devices, or within a family given the connected device.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface ISelectDeviceService
    {
        DeviceDescription AmongAllDevices(DeviceDescription selectedDevice);
        DeviceDescription ByDeviceFamily(DeviceDescription deviceDescription, DeviceDescription connectedDevice);
    }
}

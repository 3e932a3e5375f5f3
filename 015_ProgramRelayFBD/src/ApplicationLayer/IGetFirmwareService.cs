/*
 * Gets the firmware that matches a device description.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IGetFirmwareService
    {
        Firmware GetByDeviceDescription(DeviceDescription deviceDescription);
    }
}

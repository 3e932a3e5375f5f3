/*
 * Firmware page: selected device description, selected device and version text.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    internal interface ISelectFirmwarePage
    {
        DeviceDescription GetSelectedDeviceDescription();
        IDevice GetSelectedDevice();
        string GetVersion();
    }
}

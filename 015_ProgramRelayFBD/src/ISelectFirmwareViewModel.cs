/*
 * Exposes the device description selected for firmware.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    internal interface ISelectFirmwareViewModel
    {
        DeviceDescription SelectedDevice { get; }
    }
}

/*
 * Immutable pair of a device description and its firmware version string, set once in the
 * constructor; neither value is checked, so either may be null.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects
{
    public class DeviceDescriptionFirmwareVersion
    {
        public DeviceDescription DeviceDescription { get; }
        public string FirmwareVersion { get; }

        public DeviceDescriptionFirmwareVersion
        (
            DeviceDescription deviceDescription,
            string firmwareVersion
        )
        {
            DeviceDescription = deviceDescription;
            FirmwareVersion = firmwareVersion;
        }
    }
}

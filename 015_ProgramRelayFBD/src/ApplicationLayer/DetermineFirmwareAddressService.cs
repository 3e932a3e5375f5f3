/*
 * Reads the firmware address from a system container description as a ushort, returning 144 when
 * the description has no address string.
 */
using System;
using Jalmenex.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer
{
    public sealed class DetermineFirmwareAddressService
    {
        public ushort DetermineFromDeviceDescription(ContainersVer2System containersVer2System)
        {
            if (containersVer2System is null)
            {
                throw new ArgumentNullException(nameof(containersVer2System));
            }

            var firmwareAddressString = containersVer2System.FirmwareAddress;
            if (firmwareAddressString is null)
            {
                return 144;
            }

            // The text goes through the standard ushort type converter, so "200" gives 200, while
            // text that is not a number or is outside 0 to 65535 throws.
            return (ushort)(System.ComponentModel.TypeDescriptor
                .GetConverter(typeof(ushort))
                .ConvertFrom(firmwareAddressString)
                ?? throw new InvalidOperationException());
        }
    }
}

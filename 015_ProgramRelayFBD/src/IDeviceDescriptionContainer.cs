/*
 * Looks up a device description by string key, or lists all descriptions.
 */
using Jalmenex.ProgrammableRelay;
using System.Collections.Generic;

namespace ProgramRelayFBD
{
    public interface IDeviceDescriptionContainer
    {
        DeviceDescription GetDeviceDescription(string dev);

        IEnumerable<DeviceDescription> GetAllDeviceDescriptions();
    }
}

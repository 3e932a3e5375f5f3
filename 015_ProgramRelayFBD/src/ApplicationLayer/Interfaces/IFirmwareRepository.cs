/*
 * Loads firmware as a stream for a given device description.
 */
using System.IO;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces
{
    public interface IFirmwareRepository
    {
        Stream LoadFirmware(DeviceDescription description);
    }
}

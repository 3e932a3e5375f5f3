/*
 * Checks an element against a device description, returning an error text through out.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    internal interface IExclusiveElement
    {
        bool CheckCompatibility(DeviceDescription description, out string error);
    }
}

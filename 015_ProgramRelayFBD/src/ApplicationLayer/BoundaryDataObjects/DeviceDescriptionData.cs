/*
 * Immutable pair that holds a device description and its device object, both set once through the
 * constructor.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;

public class DeviceDescriptionData
{
    public DeviceDescription DeviceDescription { get; }

    public IDevice Device { get; }

    public DeviceDescriptionData(DeviceDescription deviceDescription, IDevice device)
    {
        DeviceDescription = deviceDescription;
        Device = device;
    }
}

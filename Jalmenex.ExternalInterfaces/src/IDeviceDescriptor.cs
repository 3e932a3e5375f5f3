using Jalmenex.ProgrammableRelay;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Gives the description of the device that the project is made for.
    /// </summary>
    public interface IDeviceDescriptor
    {
        DeviceDescription GetDeviceDescription();
    }
}

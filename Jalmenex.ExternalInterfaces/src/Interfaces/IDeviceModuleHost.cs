namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Host of the extension modules of the device.
    /// </summary>
    public interface IDeviceModuleHost : IModuleHost, IDeviceDescriptor
    {
        /// <summary>
        /// The first slot that no extension module takes; throws InvalidOperationException when
        /// all are taken.
        /// </summary>
        uint GetFreeSlotNumber();
    }
}

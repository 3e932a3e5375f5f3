namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Host of the module that edits the parameter containers of the device.
    /// </summary>
    public interface IParametersContainerModuleHost : IModuleHost, IDeviceDescriptor
    {
    }
}

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Makes the parameters that an extension module of the device adds to the program.
    /// </summary>
    public interface IDeviceModuleParametersFactory
    {
    }
}

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Host of the module that edits the Ethernet settings of the device.
    /// </summary>
    public interface IEthernetModuleHost : IModuleHost
    {
    }
}

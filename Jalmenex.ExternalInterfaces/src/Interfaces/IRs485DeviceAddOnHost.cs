namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Host of the add-ons that work with the network devices of the project.
    /// </summary>
    public interface IRs485DeviceAddOnHost : IAddOnHost
    {
    }
}

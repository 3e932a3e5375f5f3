namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Metadata that a device add-on exports beside itself.
    /// </summary>
    public interface IAddOnExportMetadata
    {
    }
}

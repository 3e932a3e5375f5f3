namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Metadata that a module exports beside itself; the host picks modules by name.
    /// </summary>
    public interface IExportMetadata
    {
        string ModuleName { get; }

        string Company { get; }
    }
}

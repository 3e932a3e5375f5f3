namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// A device add-on that the host loads from its add-on folder.
    /// </summary>
    public interface IAddOnModule
    {
    }
}

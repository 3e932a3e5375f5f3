namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// What the host offers to an add-on.
    /// </summary>
    public interface IAddOnHost
    {
    }
}

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// What the host offers to the modules that it loads.
    /// </summary>
    public interface IModuleHost : IShowingMessage
    {
    }
}

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Window that is told when the project changes.
    /// </summary>
    public interface IModifiedEventHandler
    {
    }
}

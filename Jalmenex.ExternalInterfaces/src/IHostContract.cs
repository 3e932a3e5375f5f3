namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// What the host offers to the visualization module.
    /// </summary>
    public interface IHostContract
    {
    }
}

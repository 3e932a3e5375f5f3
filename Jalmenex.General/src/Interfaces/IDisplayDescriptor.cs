namespace Jalmenex.General.Interfaces
{
    /// <summary>
    /// Describes the display of the device that a visualization is built for.
    /// </summary>
    public interface IDisplayDescriptor
    {
    }
}

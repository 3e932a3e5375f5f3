namespace Jalmenex.General.Interfaces
{
    /// <summary>
    /// Object of the device display built into the program.
    /// </summary>
    public interface IVisualObject
    {
    }
}

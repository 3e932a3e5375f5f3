namespace Jalmenex.General.Interfaces
{
    /// <summary>
    /// A variable of the program compiled for the device.
    /// </summary>
    public interface IRealVariable
    {
    }
}

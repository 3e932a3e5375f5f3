namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// The user program as it is compiled for the device.
    /// </summary>
    public class ProgramCode
    {
    }
}

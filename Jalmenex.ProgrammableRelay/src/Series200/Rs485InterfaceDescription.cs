namespace Jalmenex.ProgrammableRelay.Series200
{
    /// <summary>
    /// Description of an RS-485 interface of a device.
    /// </summary>
    public class Rs485InterfaceDescription : BaseInterfaceDescription
    {
    }
}

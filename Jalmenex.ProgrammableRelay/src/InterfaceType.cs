namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Physical interface through which a device is reached.
    /// </summary>
    public enum InterfaceType
    {
        RS485
    }
}

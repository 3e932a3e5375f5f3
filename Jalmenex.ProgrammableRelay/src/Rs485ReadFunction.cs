namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Modbus function that reads a variable; the value is the function code.
    /// </summary>
    public enum Rs485ReadFunction : byte
    {
        NoFunction = 0,
        ReadHoldingRegisters = 3
    }
}

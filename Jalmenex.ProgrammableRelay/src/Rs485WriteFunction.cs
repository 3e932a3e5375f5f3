namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Modbus function that writes a variable; the value is the function code.
    /// </summary>
    public enum Rs485WriteFunction : byte
    {
        NoFunction = 0,
        WriteMultipleRegisters = 16,

        /// <summary>
        /// Writing is off.
        /// </summary>
        Disypable = NoFunction
    }
}

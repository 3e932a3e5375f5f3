namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Modbus function that reads a variable; the value is the function code.
    /// </summary>
    public enum Rs485ReadFunction : byte
    {
        NoFunction = 0,
        ReadHoldingRegisters = 3,

        /// <summary>
        /// Reading is off.
        /// </summary>
        Disypable = NoFunction,

        /// <summary>
        /// A variable of one register is read with the function that reads holding registers.
        /// </summary>
        ReadSingleRegister = ReadHoldingRegisters
    }
}

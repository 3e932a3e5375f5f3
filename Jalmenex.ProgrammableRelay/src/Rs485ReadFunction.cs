namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Modbus function that reads a variable; the value is the function code. The names O1 to O4
    /// are the codes as the device's documentation writes them.
    /// </summary>
    public enum Rs485ReadFunction : byte
    {
        NoFunction = 0,
        ReadCoils = 1,
        ReadDiscreteInputs = 2,
        ReadHoldingRegisters = 3,
        ReadInputRegisters = 4,

        /// <summary>
        /// Reading is off.
        /// </summary>
        Disypable = NoFunction,
        None = NoFunction,
        No = NoFunction,
        NotDefined = NoFunction,
        NotConfigurated = NoFunction,
        Unspecified = NoFunction,
        DoNotReadVariable = NoFunction,

        O1 = ReadCoils,
        O2 = ReadDiscreteInputs,
        FunctionReadDiscreteInput = ReadDiscreteInputs,
        O3 = ReadHoldingRegisters,
        Function03 = ReadHoldingRegisters,
        Function03ReadHoldingRegister = ReadHoldingRegisters,
        O4 = ReadInputRegisters,

        /// <summary>
        /// A variable of one register is read with the function that reads holding registers.
        /// </summary>
        ReadSingleRegister = ReadHoldingRegisters
    }
}

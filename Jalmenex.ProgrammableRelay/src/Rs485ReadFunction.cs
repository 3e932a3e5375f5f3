using System.ComponentModel;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Modbus function that reads a variable; the value is the function code. The names O1 to O4
    /// are the codes as the device's documentation writes them.
    /// </summary>
    public enum Rs485ReadFunction : byte
    {
        [Description("Нет")]
        NoFunction = 0,
        [Description("Чтение дискретных выходов (0x01)")]
        ReadCoils = 1,
        [Description("Чтение дискретных входов (0x02)")]
        ReadDiscreteInputs = 2,
        [Description("Чтение регистров хранения (0x03)")]
        ReadHoldingRegisters = 3,
        [Description("Чтение регистров ввода (0x04)")]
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

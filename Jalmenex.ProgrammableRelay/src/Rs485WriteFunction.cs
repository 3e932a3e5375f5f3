using System.ComponentModel;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Modbus function that writes a variable; the value is the function code. The names O5, O6,
    /// Of and O10 are the codes as the device's documentation writes them, in hexadecimal.
    /// </summary>
    public enum Rs485WriteFunction : byte
    {
        [Description("Нет")]
        NoFunction = 0,
        [Description("Запись одного дискретного выхода (0x05)")]
        WriteSingleCoil = 5,
        [Description("Запись одного регистра (0x06)")]
        WriteSingleRegister = 6,
        [Description("Запись нескольких дискретных выходов (0x0F)")]
        WriteMultipleCoils = 15,
        [Description("Запись нескольких регистров (0x10)")]
        WriteMultipleRegisters = 16,

        /// <summary>
        /// Writing is off.
        /// </summary>
        Disypable = NoFunction,
        None = NoFunction,
        No = NoFunction,
        NotDefined = NoFunction,
        NotConfigurated = NoFunction,

        O5 = WriteSingleCoil,
        FunctionWriteSingleCoil = WriteSingleCoil,
        O6 = WriteSingleRegister,
        Function06 = WriteSingleRegister,
        FunctionWriteSingleHolding = WriteSingleRegister,
        Of = WriteMultipleCoils,
        O10 = WriteMultipleRegisters,
        FunctionWriteMultipleHolding = WriteMultipleRegisters
    }
}

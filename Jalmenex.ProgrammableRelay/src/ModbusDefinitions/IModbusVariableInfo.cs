using System;

namespace Jalmenex.ProgrammableRelay.ModbusDefinitions
{
    /// <summary>
    /// A variable that the Modbus master of the relay reads or writes.
    /// </summary>
    public interface IModbusVariableInfo
    {
        /// <summary>
        /// Id of the project variable that holds the value.
        /// </summary>
        Guid VariableId { get; }

        /// <summary>
        /// Modbus function that reads the variable; 0 when it is not read.
        /// </summary>
        byte GetReadFunction();

        byte GetWriteFunction();

        uint GetRegisterNumber();

        int GetRegisterCount();
    }
}

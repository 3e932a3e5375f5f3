using System;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Variable of a Modbus device, mapped to its registers.
    /// </summary>
    public interface IModbusDeviceVariable
    {
        /// <summary>
        /// Id of the project variable that shows this one.
        /// </summary>
        Guid VariableId { get; set; }

        string Name { get; set; }

        VariableType Type { get; set; }

        uint Register { get; set; }

        uint Bit { get; set; }

        string Comment { get; set; }

        Rs485ReadFunction ReadFunction { get; set; }

        Rs485WriteFunction WriteFunction { get; set; }

        IModbusDevice DeviceModelInfo { get; set; }

        int GetRegisterCount();

        /// <summary>
        /// The type the variable has in the compiled program.
        /// </summary>
        VariableType GetRealVariableType();

        IModbusDeviceVariable Clone();
    }
}

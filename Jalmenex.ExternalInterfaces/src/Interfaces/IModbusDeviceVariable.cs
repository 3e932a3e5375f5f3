using System;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Variable of a Modbus device, mapped to its registers.
    /// </summary>
    public interface IModbusDeviceVariable
    {
        Guid VariableId { get; }

        string Name { get; set; }

        VariableType Type { get; set; }

        uint Register { get; set; }

        string Comment { get; set; }

        Rs485ReadFunction ReadFunction { get; set; }

        Rs485WriteFunction WriteFunction { get; set; }

        int GetRegisterCount();

        IModbusDeviceVariable Clone();
    }
}

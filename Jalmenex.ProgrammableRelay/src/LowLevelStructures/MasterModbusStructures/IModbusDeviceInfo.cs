using System.Collections.Generic;
using Jalmenex.ProgrammableRelay.ModbusDefinitions;

namespace Jalmenex.ProgrammableRelay.LowLevelStructures.MasterModbusStructures
{
    /// <summary>
    /// A device that the Modbus master of the relay polls.
    /// </summary>
    public interface IModbusDeviceInfo
    {
        /// <summary>
        /// Address of the device on its bus.
        /// </summary>
        uint Address { get; }

        IEnumerable<IModbusVariableInfo> GetModbusVariables();
    }
}

using System;
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay.LowLevelStructures.MasterModbusStructures;

namespace Jalmenex.ProgrammableRelay.Interfaces
{
    /// <summary>
    /// Interface of the relay, in one of its slots, that exchanges with devices over Modbus.
    /// </summary>
    public interface IModbusProtocolInterfaceInfo
    {
        Guid UniqueId { get; }

        int SlotNumber { get; set; }

        InterfaceType InterfaceType { get; }

        /// <summary>
        /// Whether the relay polls the devices or answers them.
        /// </summary>
        ModbusMode ModbusMode { get; }

        /// <summary>
        /// The devices behind the interface.
        /// </summary>
        IEnumerable<IModbusDeviceInfo> GetDeviceInfos();
    }
}

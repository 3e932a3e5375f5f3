using System;

namespace Jalmenex.ProgrammableRelay.Interfaces
{
    /// <summary>
    /// Interface of the relay, in one of its slots, that polls devices over Modbus.
    /// </summary>
    public interface IModbusProtocolInterfaceInfo
    {
        Guid UniqueId { get; }

        int SlotNumber { get; }
    }
}

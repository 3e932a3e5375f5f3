using System.Collections.Generic;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Device polled over Modbus through an interface of the relay.
    /// </summary>
    public interface IModbusDevice
    {
        Rs485Mode Mode { get; }

        IEnumerable<IModbusDeviceVariable> GetDeviceVariables();

        int GetSlotNumber();

        string GetGroupName();
    }
}

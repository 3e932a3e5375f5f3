using System;
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Interfaces;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Device polled over Modbus through an interface of the relay.
    /// </summary>
    public interface IModbusDevice : IModelInfo
    {
        Guid UniqueId { get; }

        string Name { get; }

        Rs485Mode Mode { get; }

        /// <summary>
        /// Modbus address of the device.
        /// </summary>
        uint Address { get; }

        IEnumerable<IModbusDeviceVariable> GetDeviceVariables();

        void AddVariableModel(IModbusDeviceVariable variableModel);

        void RemoveVariableModel(IModbusDeviceVariable variableModel);

        int GetSlotNumber();

        InterfaceType GetInterfaceType();

        /// <summary>
        /// The interface that polls the device.
        /// </summary>
        IModbusProtocolInterfaceInfo GetInterfaceModel();

        string GetGroupName();
    }
}

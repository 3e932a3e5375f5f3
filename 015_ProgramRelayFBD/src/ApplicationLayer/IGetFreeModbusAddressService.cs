/*
 * Looks for a free Modbus register and bit for a new variable of a given type, for a remote device
 * or for this device. It takes the existing variables and storages and returns a bool beside the
 * register and bit out values.
 */
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using Jalmenex.ProgrammableRelay;


namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IGetFreeModbusAddressService
    {
        bool GetForRemoteDevice(VariableType variableType, IEnumerable<NetworkVariableData> variableDatas, IEnumerable<StorageDescription> storages, out uint register, out uint bit);
        bool GetForSelfDevice(VariableType variableType, IEnumerable<NetworkVariableData> variableDatas, IEnumerable<StorageDescription> storages, out uint register, out uint bit);
    }
}

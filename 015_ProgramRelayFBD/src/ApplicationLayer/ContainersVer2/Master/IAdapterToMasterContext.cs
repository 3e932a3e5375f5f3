/*
 * Notifications that each carry a device Guid. The per-variable ones also carry a variable Guid
 * plus the new register value and count, the bit, or the Modbus function.
 */
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public interface IAdapterToMasterContext
{
    void NotifyOnRemoteVariableIntersection(IEnumerable<RemoteVariableData> remoteVariables, Guid deviceUniqueId);
    /// <summary>
    /// Values come before the two Guids, and the variable Guid precedes the device Guid; swapping
    /// the two Guids still compiles.
    /// </summary>
    void NotifyOnVariableRegisterChanged(uint newRegisterValue, int newRegisterCountValue, Guid variableUniqueId, Guid deviceUniqueId);
    void NotifyOnVariableBitChanged(uint bit, Guid variableUniqueId, Guid deviceUniqueId);
    void NotifyOnModbusFunctionChanged(RemoteVariableData.ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId);
}

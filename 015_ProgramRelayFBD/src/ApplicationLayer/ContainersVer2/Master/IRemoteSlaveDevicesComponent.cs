/*
 * An internal store of slave devices and their remote variables. Devices can be added, updated and
 * listed; variables can be added, fetched and listed. Variables are added and listed per device
 * Guid, but GetVariable looks one up by its variable Guid alone.
 */
using ProgramRelayFbd.Messages;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

internal interface IRemoteSlaveDevicesComponent
{
    void AddNewSlaveDevice(SlaveDeviceData deviceStructure);
    void UpdateSlaveDevice(SlaveDeviceData deviceStructure);
    IEnumerable<SlaveDeviceData> GetAllRemoteSlaveDeviceModels();

    void AddNewVariable(RemoteVariableData data, Guid deviceUniqueId);
    RemoteVariableData GetVariable(Guid variableUniqueId);
    IEnumerable<RemoteVariableData> GetAllRemoteVariables(Guid deviceUniqueId);
}

/*
 * Removes a slave device identified by its unique Guid.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public interface IRemoveSlaveDeviceService
{
    void RemoveByUniqueId(Guid deviceUniqueId);
}

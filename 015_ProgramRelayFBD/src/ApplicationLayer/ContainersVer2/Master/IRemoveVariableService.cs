/*
 * Removes a variable identified by its own Guid together with its device Guid.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public interface IRemoveVariableService
{
    void RemoveByUniqueId(Guid variableUniqueId, Guid deviceUniqueId);
}

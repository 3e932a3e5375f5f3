/*
 * Adds single RemoteVariableModel values, either new or taken from a device template, and removes
 * a whole sequence of models in one call.
 */
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public interface ISynchronizeWithVariableManagerService
{
    void AddNewVariable(RemoteVariableModel model);
    void AddVariableFromDeviceTemplate(RemoteVariableModel model);
    void RemoveVariables(IEnumerable<RemoteVariableModel> models);
} 

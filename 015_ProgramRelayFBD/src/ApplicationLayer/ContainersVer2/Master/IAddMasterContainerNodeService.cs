/*
 * Four ways to add a node: one from a RemoteNetworkVariableInfo, and three from a BaseVariableInfo
 * that differ only by method name.
 */
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public interface IAddMasterContainerNodeService
{
    void AddByRemoteVariable(RemoteNetworkVariableInfo variableInfo);
    void AddByVariableAsCommand(BaseVariableInfo variableInfo);
    void AddByStatusVariable(BaseVariableInfo variableInfo);
    void AddByPollVariable(BaseVariableInfo variableInfo);
}

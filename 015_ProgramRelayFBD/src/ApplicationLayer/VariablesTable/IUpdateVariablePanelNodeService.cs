/*
 * Declares three void node updates: image or text taken from a BaseVariableInfo, and text taken
 * from an IModelInfo.
 */
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable;

public interface IUpdateVariablePanelNodeService
{
    void UpdateNodeImageByVariable(BaseVariableInfo variableInfo);
    void UpdateNodeTextByVariable(BaseVariableInfo variableInfo);
    void UpdateNodeTextByModel(IModelInfo modelInfo);
}

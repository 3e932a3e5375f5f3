/*
 * Wraps the document's variable set in a sealed controller by handing it to the base variables
 * controller; the class adds no members, so every behaviour comes from the base.
 */
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using SchemeE = ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using VTable = ProgramRelayFBD.ApplicationLayer.VariablesTable;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable;

internal sealed class VariableController : BaseVariablesController
{
    public VariableController(
        VariableInfoManager documentVariables,
        IProjectSettingsModelRepository projectSettingsModelRepo
    ) : base(documentVariables) {}
}

/*
 * Declares DuplicateVariable, which takes a variable info and a name and returns a
 * BaseVariableInfo.
 */
namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    public interface IDuplicateVariableService
    {
        BaseVariableInfo DuplicateVariable(BaseVariableInfo variableInfo, string name);
    }
}

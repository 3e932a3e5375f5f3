/*
 * Event data carrying the variable description from before and after a change.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

public sealed class VariableInfoChangedEventArgs(BaseVariableInfo oldVariable, BaseVariableInfo newVariable) : EventArgs
{
    public BaseVariableInfo OldVariable { get; } = oldVariable;
    public BaseVariableInfo NewVariable { get; } = newVariable;
}

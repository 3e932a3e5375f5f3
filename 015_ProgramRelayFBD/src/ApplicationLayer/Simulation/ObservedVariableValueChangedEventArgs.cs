/*
 * Event data pairing an observed variable with its new value, which may be null; both are fixed at
 * construction.
 */
namespace ProgramRelayFBD.ApplicationLayer.Simulation;

public sealed class ObservedVariableValueChangedEventArgs : EventArgs
{
    public BaseVariableInfo Variable { get; }

    public object? Value { get; }

    public ObservedVariableValueChangedEventArgs(BaseVariableInfo variable, object? value)
    {
        Variable = variable;
        Value = value;
    }
}

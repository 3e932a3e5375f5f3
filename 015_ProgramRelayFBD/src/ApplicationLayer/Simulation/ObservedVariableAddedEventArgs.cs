/*
 * Event data carrying the variable that was added to the observed variables.
 */
namespace ProgramRelayFBD.ApplicationLayer.Simulation;

public sealed class ObservedVariableAddedEventArgs : EventArgs
{
    public BaseVariableInfo Variable { get; }

    public ObservedVariableAddedEventArgs(BaseVariableInfo variable)
    {
        Variable = variable;
    }
}

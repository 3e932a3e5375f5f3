/*
 * Returns the variable as it stands after an update, wrapped as a sealed command result.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults
{
    public sealed class UpdateVariableResult : CommandResult
    {
        public UpdateVariableResult(VariableData changedVariable)
        {
            ChangedVariable = changedVariable;
        }

        public VariableData ChangedVariable { get; }
    }
}

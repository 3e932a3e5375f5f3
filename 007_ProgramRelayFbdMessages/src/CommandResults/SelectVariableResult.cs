/*
 * Returns the one variable that was selected as a sealed command result, storing the VariableData
 * as passed.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults
{
    public sealed class SelectVariableResult : CommandResult
    {
        public SelectVariableResult(VariableData selectedVariable)
        {
            SelectedVariable = selectedVariable;
        }

        public VariableData SelectedVariable { get; }
    }
}

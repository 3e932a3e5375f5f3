/*
 * Reports that a variable still has references, carrying only a message string; no list of the
 * referencing items is included.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults.Master
{
    public sealed class VariableHasReferencesResult : CommandResult
    {
        public VariableHasReferencesResult(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}

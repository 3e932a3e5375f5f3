/*
 * Reports that a variable could not be added, carrying only a message string that describes the
 * reason.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults.Master
{
    public sealed class VariableCanNotBeAddedResult : CommandResult
    {
        public VariableCanNotBeAddedResult(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}

/*
 * A sealed command result whose only data is a message string, fixed at construction.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults.Master
{
    public sealed class AllRegistersAreBusyResult : CommandResult
    {
        public string Message { get; }

        public AllRegistersAreBusyResult(string message)
        {
            // The message is stored as given, with no null or empty check.
            Message = message;
        }
    }
}

/*
 * Sealed error result that pairs the Guid of the source file whose document failed with the
 * exception captured for it; neither value is checked.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.CommandResults
{
    public sealed class SwitchToSimulationModeErrorResult : CommandResult
    {
        public Guid DocumentWithErrorSourceFileId { get; }
        public Exception Exception { get; }

        public SwitchToSimulationModeErrorResult(Guid documentWithErrorSourceFileId, Exception exception)
        {
            DocumentWithErrorSourceFileId = documentWithErrorSourceFileId;
            Exception = exception;
        }
    }
}

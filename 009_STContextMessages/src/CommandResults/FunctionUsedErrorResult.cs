/*
 * Error result listing function Guids; the array is stored as passed, not copied, so it is shared
 * with the caller.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.CommandResults
{
    public class FunctionUsedErrorResult : CommandResult
    {
        public readonly Guid[] FunctionsIds;

        public FunctionUsedErrorResult(Guid[] functionsIds)
        {
            FunctionsIds = functionsIds;
        }
    }
}

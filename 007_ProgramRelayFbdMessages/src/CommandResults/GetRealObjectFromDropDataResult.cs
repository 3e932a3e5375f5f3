/*
 * Wraps an arbitrary object as a sealed command result; because it is typed as object, receivers
 * must test or cast it.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults
{
    public sealed class GetRealObjectFromDropDataResult : CommandResult
    {
        public GetRealObjectFromDropDataResult(object realObject)
        {
            RealObject = realObject;
        }

        public object RealObject { get; }
    }
}

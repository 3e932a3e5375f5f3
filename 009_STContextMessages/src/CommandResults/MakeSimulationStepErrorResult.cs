/*
 * Error result with no data; its type alone reports a failed simulation step.
 */
using CommandProcessor;

namespace STContext.Messages.CommandResults
{
    public class MakeSimulationStepErrorResult : CommandResult
    {
        public MakeSimulationStepErrorResult() 
        { 
        }

    }
}

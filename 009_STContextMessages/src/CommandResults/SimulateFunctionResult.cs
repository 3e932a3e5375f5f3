/*
 * Pairs a function Guid with a Stack byte array that is stored by reference, whereas
 * SimulateFunctionCommand copies its stack bytes.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.CommandResults
{
    public class SimulateFunctionResult : CommandResult
    {
        public Guid FunctionId { get; }
        public Byte[] Stack { get; }
        public SimulateFunctionResult(Guid functionId, Byte[] stack)
        {
            this.FunctionId = functionId;
            this.Stack = stack;
        }
    }
}

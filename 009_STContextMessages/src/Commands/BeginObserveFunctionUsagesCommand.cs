/*
 * Command that names one function by Guid and carries nothing else; the value is stored unchecked.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class BeginObserveFunctionUsagesCommand : Command
    {
        public Guid FunctionId { get; }

        public BeginObserveFunctionUsagesCommand(Guid functionId)
        {
            this.FunctionId = functionId;
        }
    }
}

/*
 * Command that names one function block by Guid and carries nothing else; the value is stored
 * unchecked.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class BeginObserveFunctionBlockUsagesCommand : Command
    {
        public Guid FunctionBlockId { get; }

        public BeginObserveFunctionBlockUsagesCommand(Guid functionBlockId)
        {
            FunctionBlockId = functionBlockId;
        }
    }
}

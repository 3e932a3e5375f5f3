/*
 * Command naming one function block by Guid for removal; the value is stored unchecked.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class RemoveFunctionBlockCommand : Command
    {
        public Guid FunctionBlockId { get; }

        public RemoveFunctionBlockCommand(Guid functionBlockId)
        {
            FunctionBlockId = functionBlockId;
        }
    }
}

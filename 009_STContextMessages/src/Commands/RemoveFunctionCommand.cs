/*
 * Command naming one function by Guid for removal, stored unchecked.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class RemoveFunctionCommand : Command
    {
        public Guid FunctionId { get; }

        public RemoveFunctionCommand(Guid functionId)
        {
            FunctionId = functionId;
        }
    }
}

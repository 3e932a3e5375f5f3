/*
 * Sealed command that names the function to redo on by Guid.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public sealed class RedoCommand : Command
    {
        public Guid FunctionId { get; }
        public RedoCommand(Guid functionUId)
        {
            this.FunctionId = functionUId;
        }
    }
}

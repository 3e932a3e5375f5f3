/*
 * Sealed command that names the function to undo on by Guid.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public sealed class UndoCommand : Command
    {
        public Guid FunctionId { get; }
        public UndoCommand(Guid functionUId)
        {
            this.FunctionId = functionUId;
        }
    }
}

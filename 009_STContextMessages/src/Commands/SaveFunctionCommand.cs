/*
 * Command naming by Guid the function to save; it carries nothing else.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class SaveFunctionCommand : Command
    {
        public Guid FunctionId { get; }
        public SaveFunctionCommand(Guid functionId)
        {
            this.FunctionId = functionId;
        }
    }
}

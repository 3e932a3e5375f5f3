/*
 * Command that names one function by Guid and carries no other data.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class AnalizeFunctionCommand : Command
    {
        public Guid FunctionId { get; }

        public AnalizeFunctionCommand(Guid functionId)
        {
            this.FunctionId = functionId;
        }
    }
}

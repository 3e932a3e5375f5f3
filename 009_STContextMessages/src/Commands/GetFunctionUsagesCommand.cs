/*
 * Request naming one function by Guid; the usages come back separately, not in this object.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class GetFunctionUsagesCommand : Command
    {
        public Guid FunctionId { get; }

        public GetFunctionUsagesCommand(Guid functionId)
        {
            FunctionId = functionId;
        }
    }
}

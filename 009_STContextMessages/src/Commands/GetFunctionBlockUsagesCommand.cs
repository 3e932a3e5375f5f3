/*
 * Request naming one function block by Guid; the usages come back separately, not in this object.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class GetFunctionBlockUsagesCommand : Command
    {
        public Guid FunctionBlockId { get; }

        public GetFunctionBlockUsagesCommand(Guid functionBlockId)
        {
            FunctionBlockId = functionBlockId;
        }
    }
}

/*
 * Reports an opened function block by Guid, together with its editor, which is held as a plain
 * object and stored without checks.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.CommandResults
{
    public class OpenFunctionBlockResult : CommandResult
    {
        public Guid FunctionBlockId { get; }

        public Object Editor { get; }

        public OpenFunctionBlockResult(Guid functionBlockId, Object editor)
        {
            this.FunctionBlockId = functionBlockId;
            this.Editor = editor;
        }
    }
}

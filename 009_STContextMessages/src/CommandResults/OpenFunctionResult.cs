/*
 * Reports an opened function by Guid, together with its editor, which is held as a plain object
 * and stored without checks.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.CommandResults
{
    public class OpenFunctionResult : CommandResult
    {
        public Guid FunctionId { get; }

        public object Editor { get; }

        public OpenFunctionResult(Guid functionId, Object editor)
        {
            this.FunctionId = functionId;
            this.Editor = editor;
        }
    }
}

/*
 * Reports what creating a function produced: its Guid, an editor held as a plain object, its
 * source text and its title.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.CommandResults
{
    public class CreateFunctionResult : CommandResult
    {
        public Guid FunctionUniqueId { get; }

        public object Editor { get; }

        public string SourceCode { get; }

        public string Title { get; }

        /// <summary>
        /// The parameter order is id, editor, source code, title, matching the function block
        /// result; nothing is checked.
        /// </summary>
        public CreateFunctionResult(Guid functionUId, Object editor, string sourceCode, string title)
        {
            this.FunctionUniqueId = functionUId;
            this.Editor = editor;
            this.SourceCode = sourceCode;
            this.Title = title;
        }
    }
}

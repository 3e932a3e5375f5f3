/*
 * Reports what creating a function block produced: its Guid, its source text, its title and an
 * editor kept as a plain object reference.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.CommandResults
{
    public class CreateFunctionBlockResult : CommandResult
    {
        public Guid FunctionBlockUniqueId { get; }

        public string SourceCode { get; }

        public Object Editor { get; }

        public string Title { get; }

        /// <summary>
        /// The parameter order is id, editor, source code, title, which differs from the property
        /// order; every value is stored unchecked.
        /// </summary>
        public CreateFunctionBlockResult(Guid functionBlockUniqueId, Object editor, string sourceCode, string title)
        {
            this.Editor = editor;
            this.SourceCode = sourceCode;
            this.Title = title;
            this.FunctionBlockUniqueId = functionBlockUniqueId;
        }
    }
}

/*
 * Event for a newly created function, carrying its description and its source text, both stored as
 * given.
 */
using CommandProcessor;

namespace STContext.Messages.Events
{
    public class FunctionCreatedEvent : Event
    {
        public Function Function { get; }

        public string SourceCode { get; }

        public FunctionCreatedEvent(Function function, string sourceCode)
        {
            this.Function = function;
            this.SourceCode = sourceCode;
        }
    }
}

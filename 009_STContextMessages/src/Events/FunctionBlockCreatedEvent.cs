/*
 * Event for a newly created function block, carrying its template and its source text, both stored
 * exactly as given without checks.
 */
using CommandProcessor;

namespace STContext.Messages.Events
{
    public class FunctionBlockCreatedEvent : Event
    {
        public FunctionBlockTemplate FunctionBlock { get; }

        public string SourceCode { get; }

        public FunctionBlockCreatedEvent(FunctionBlockTemplate function,
                                         string sourceCode)
        {
            this.FunctionBlock = function;
            this.SourceCode = sourceCode;
        }
    }
}

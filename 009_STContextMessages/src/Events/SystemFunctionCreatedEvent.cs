/*
 * Event announcing a system function; unlike FunctionCreatedEvent, it carries no source code.
 */
using CommandProcessor;

namespace STContext.Messages.Events
{
    public class SystemFunctionCreatedEvent : Event
    {
        public Function Function { get; }

        public SystemFunctionCreatedEvent(Function function)
        {
            this.Function = function;
        }
    }
}

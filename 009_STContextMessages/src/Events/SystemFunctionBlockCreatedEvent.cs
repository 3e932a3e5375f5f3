/*
 * Event announcing a system function block; unlike FunctionBlockCreatedEvent, it carries only the
 * template and no source code.
 */
using CommandProcessor;

namespace STContext.Messages.Events
{
    public class SystemFunctionBlockCreatedEvent : Event
    {
        public FunctionBlockTemplate FunctionBlock { get; }

        public SystemFunctionBlockCreatedEvent(FunctionBlockTemplate function)
        {
            this.FunctionBlock = function;
        }
    }
}

/*
 * Event carrying an updated function description together with the Guids listed as invocation
 * changes.
 */
using CommandProcessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages.Events
{
    public class FunctionChangedEvent : Event
    {
        public Function Function { get; }

        public IReadOnlyCollection<Guid> InvocationChanges { get; }

        public FunctionChangedEvent(Function function,  IEnumerable<Guid> invocations)
        {
            this.Function = function;
            // With a null argument, InvocationChanges stays null rather than throwing; otherwise
            // the Guids are copied into an array.
            InvocationChanges = invocations?.ToArray();
        }
    }
}

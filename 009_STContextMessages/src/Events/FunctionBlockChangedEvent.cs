/*
 * Event carrying an updated function block template together with the Guids listed as invocation
 * changes.
 */
using CommandProcessor;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages.Events
{
    public class FunctionBlockChangedEvent : Event
    {
        public FunctionBlockTemplate FunctionBlock { get; }

        public IReadOnlyCollection<System.Guid> InvocationsChanges { get; }

        public FunctionBlockChangedEvent(FunctionBlockTemplate functionBlock,
            IEnumerable<System.Guid> invocations)
        {
            this.FunctionBlock = functionBlock;
            // The null-conditional call means a null argument leaves InvocationsChanges null
            // instead of throwing; otherwise the Guids are copied.
            this.InvocationsChanges = invocations?.ToArray();
        }
    }
}

using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Events
{
    /// <summary>
    /// The binding of an element property to a variable was removed.
    /// </summary>
    public sealed class VariableUnlinkedEvent : Event
    {
        public Guid VariableUniqueId { get; }
        public Guid TargetUniqueId { get; }

        public VariableUnlinkedEvent(Guid variableUniqueId, Guid targetUniqueId)
        {
            VariableUniqueId = variableUniqueId;
            TargetUniqueId = targetUniqueId;
        }
    }
}

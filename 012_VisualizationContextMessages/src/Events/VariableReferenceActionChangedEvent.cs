using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Events
{
    /// <summary>
    /// The direction of an existing binding of an element property to a variable changed.
    /// </summary>
    public sealed class VariableReferenceActionChangedEvent : Event
    {
        public Guid VariableUniqueId { get; }
        public Guid TargetUniqueId { get; }
        public VariableBindingDirection BindingDirection { get; }

        public VariableReferenceActionChangedEvent(Guid variableUniqueId, Guid targetUniqueId, VariableBindingDirection bindingDirection)
        {
            VariableUniqueId = variableUniqueId;
            TargetUniqueId = targetUniqueId;
            BindingDirection = bindingDirection;
        }
    }
}

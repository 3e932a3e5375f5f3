using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Events
{
    /// <summary>
    /// An element property of the visualization was bound to a variable.
    /// </summary>
    public sealed class VariableLinkedEvent : Event
    {
        public VariableBinding VariableLink { get; }

        public VariableLinkedEvent(VariableBinding variableLink)
        {
            VariableLink = variableLink ?? throw new ArgumentNullException(nameof(variableLink));
        }
    }
}

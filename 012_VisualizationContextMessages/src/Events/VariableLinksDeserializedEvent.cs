using System.Collections.Generic;
using System.Linq;
using CommandProcessor;

namespace VisualizationContext.Messages.Events
{
    /// <summary>
    /// The visualization of an opened project was read back with all its bindings to variables.
    /// </summary>
    public sealed class VariableLinksDeserializedEvent : Event
    {
        public IReadOnlyList<VariableBinding> VariableLinks { get; }

        public VariableLinksDeserializedEvent(IEnumerable<VariableBinding> variableLinks)
        {
            VariableLinks = variableLinks.ToList();
        }
    }
}

/*
 * Domain event holding a variable's previous and new type, the affected variable, and the name of
 * the changed property.
 */
using DomainTemplates;
namespace ProgramRelayFBD.DomainLayer.Events
{
    using Jalmenex.General;
    using Jalmenex.ProgrammableRelay;

    public class VariableTypeChangedEvent : DomainEvent
    {
        public VariableType OldValue { get; }

        /// <summary>
        /// The name of the changed property, as a string supplied by whoever raises the event.
        /// </summary>
        public string PropertyName { get; }

        public BaseVariableInfo VariableDescriptor { get; }

        public VariableType NewValue { get; }
        public VariableTypeChangedEvent(VariableType oldValue, VariableType newValue, string propertyName, BaseVariableInfo variableDescriptor)
        {
            NewValue = newValue;
            OldValue = oldValue;
            PropertyName = propertyName;
            VariableDescriptor = variableDescriptor;
        }
    }
}

using DomainTemplates;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Raised when the simulation gives a variable of the program a new value.
    /// </summary>
    public sealed class VariableValueChangedEvent : DomainEvent
    {
        public VariableValueChangedEvent(BaseVariable variable, object value)
        {
            Variable = variable;
            Value = value;
        }

        public BaseVariable Variable { get; }

        public object Value { get; }
    }
}

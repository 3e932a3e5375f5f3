using System;
using DomainTemplates;

namespace Jalmenex.ProgrammableRelay.Events
{
    /// <summary>
    /// Raised when a project variable gets another type.
    /// </summary>
    public sealed class VariableTypeChangedEvent : DomainEvent
    {
        public VariableTypeChangedEvent(VariableType oldValue, VariableType newValue, Guid variableInfoGuid)
        {
            OldValue = oldValue;
            NewValue = newValue;
            VariableInfoGuid = variableInfoGuid;
        }

        public VariableType OldValue { get; }

        public VariableType NewValue { get; }

        /// <summary>
        /// Id of the project variable.
        /// </summary>
        public Guid VariableInfoGuid { get; }
    }
}

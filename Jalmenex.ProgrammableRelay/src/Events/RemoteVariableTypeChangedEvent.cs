using System;
using DomainTemplates;

namespace Jalmenex.ProgrammableRelay.Events
{
    /// <summary>
    /// Raised when a variable of a polled device gets a new type.
    /// </summary>
    public sealed class RemoteVariableTypeChangedEvent : DomainEvent
    {
        public RemoteVariableTypeChangedEvent(Guid variableInfoGuid, Guid variableModelGuid, VariableType oldValue,
            VariableType newValue)
        {
            VariableInfoGuid = variableInfoGuid;
            VariableModelGuid = variableModelGuid;
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// Id of the project variable.
        /// </summary>
        public Guid VariableInfoGuid { get; }

        /// <summary>
        /// Id of the device variable that the project variable stands for.
        /// </summary>
        public Guid VariableModelGuid { get; }

        public VariableType OldValue { get; }

        public VariableType NewValue { get; }
    }
}

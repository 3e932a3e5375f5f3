using System;
using DomainTemplates;

namespace Jalmenex.ProgrammableRelay.Events
{
    /// <summary>
    /// Raised when a variable of a polled device gets a new name.
    /// </summary>
    public sealed class RemoteVariableNameChangedEvent : DomainEvent
    {
        public RemoteVariableNameChangedEvent(Guid variableUniqueId, Guid variableModelUniqueId)
        {
            VariableUniqueId = variableUniqueId;
            VariableModelUniqueId = variableModelUniqueId;
        }

        /// <summary>
        /// Id of the project variable.
        /// </summary>
        public Guid VariableUniqueId { get; }

        /// <summary>
        /// Id of the device variable that the project variable stands for.
        /// </summary>
        public Guid VariableModelUniqueId { get; }
    }
}

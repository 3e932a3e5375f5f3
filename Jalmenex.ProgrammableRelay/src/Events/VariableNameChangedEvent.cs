using System;
using DomainTemplates;

namespace Jalmenex.ProgrammableRelay.Events
{
    /// <summary>
    /// Raised when a project variable gets a new name.
    /// </summary>
    public sealed class VariableNameChangedEvent : DomainEvent
    {
        public VariableNameChangedEvent(Guid variableInfoGuid)
        {
            VariableInfoGuid = variableInfoGuid;
        }

        /// <summary>
        /// Id of the project variable.
        /// </summary>
        public Guid VariableInfoGuid { get; }
    }
}

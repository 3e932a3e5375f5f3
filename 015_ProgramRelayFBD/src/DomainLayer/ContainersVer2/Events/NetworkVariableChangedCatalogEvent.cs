using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events
{
    /// <summary>
    /// Имя каталога сетевой переменной было изменено
    /// </summary>
    public sealed class NetworkVariableChangedCatalogEvent : DomainEvent
    {
        /// <summary>
        /// Carries only the variable id; the new catalog name must be read from the variable
        /// itself.
        /// </summary>
        public NetworkVariableChangedCatalogEvent(Guid variableId)
        {
            VariableId = variableId;
        }

        public Guid VariableId { get; }
    }
}

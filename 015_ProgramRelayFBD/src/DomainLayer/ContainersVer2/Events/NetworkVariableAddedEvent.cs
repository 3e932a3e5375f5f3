using System;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events
{
    /// <summary>
    /// Сетевая переменная добавлена на холст
    /// </summary>
    public sealed class NetworkVariableAddedEvent : DomainEvent
    {
        /// <summary>
        /// The mapping parameter is stored as given, with no copy or null check.
        /// </summary>
        public NetworkVariableAddedEvent(Guid variableId, MappingParameter data)
        {
            VariableId = variableId;
            Parameter = data;
        }

        public Guid VariableId { get; }

        /// <summary>
        /// параметры сетевой переменной
        /// </summary>
        public MappingParameter Parameter { get; }
    }
}

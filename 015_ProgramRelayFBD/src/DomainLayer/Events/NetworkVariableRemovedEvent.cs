using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Событие удаления сетевой переменной
    /// </summary>
    public sealed class NetworkVariableRemovedEvent : DomainEvent
    {
        /// <summary>
        /// According to the property remark, the id is the static id of the network variable, not
        /// the id of a diagram element.
        /// </summary>
        public NetworkVariableRemovedEvent(Guid variableId)
        {
            VariableId = variableId;
        }

        /// <summary>
        /// Идентификатор удаляемой сетевой переменной
        /// </summary>
        /// <remarks>Всегда возвращает <see cref="NetworkVariableTextProperty.VariableStaticUId"/></remarks>
        public Guid VariableId { get; }
    }
}

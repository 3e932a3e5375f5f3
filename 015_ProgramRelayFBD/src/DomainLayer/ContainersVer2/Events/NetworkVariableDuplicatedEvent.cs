using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events
{
    /// <summary>
    /// Сетевая переменная была продублирована
    /// </summary>
    public sealed class NetworkVariableDuplicatedEvent : DomainEvent
    {
        /// <summary>
        /// </summary>
        /// <param name="duplicatedVariableId">уникальный идентификатор образца на основе которого был создан новый экземпляр</param>
        /// <param name="originalVariableUId">уникальный идентификатор нового экземпляра</param>
        internal NetworkVariableDuplicatedEvent(Guid duplicatedVariableId, Guid originalVariableUId)
        {
            // The constructor parameter names do not match the property names:
            // duplicatedVariableId goes to DuplicatedVariableUId and originalVariableUId goes to
            // OriginalVariableUId, while the parameter documentation describes them the other way
            // round.
            DuplicatedVariableUId = duplicatedVariableId;
            OriginalVariableUId = originalVariableUId;
        }

        #region Public Properties

        /// <summary>
        /// уникальный идентификатор образца на основе которого был создан новый экземпляр
        /// </summary>
        public Guid DuplicatedVariableUId { get; }

        /// <summary>
        /// уникальный идентификатор нового экземпляра
        /// </summary>
        public Guid OriginalVariableUId { get; }

        #endregion
    }
}

using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events
{
    /// <summary>
    /// Выбрали сетевую переменную
    /// </summary>
    public  sealed class NetworkVariableSelectedEvent : DomainEvent
    {
        /// <summary>
        /// </summary>
        /// <param name="variableInfoUId">уникальный идентификатор переменной которая была выбрана</param>
        internal NetworkVariableSelectedEvent(Guid variableInfoUId)
        {
            // Internal, so only this assembly can raise the selection event.
            VariableInfoUId = variableInfoUId;
        }

        #region Public Properties

        /// <summary>
        /// уникальный идентификатор переменной которая была выбрана
        /// </summary>
        public Guid VariableInfoUId { get; }

        #endregion
    }
}

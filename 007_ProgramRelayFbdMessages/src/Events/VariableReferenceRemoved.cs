using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events
{
    /// <summary>
    /// Событие. изменении ссылки на глобальные переменные
    /// </summary>
    public sealed class VariableReferenceRemoved : Event
    {
        /// <summary>
        /// Идендификатор объекта владеющего переменной.
        /// </summary>
        public Guid TargetUniqueId { get; }

        /// <summary>
        ///  Идендификатор глобальной переменной.
        /// </summary>
        public Guid VariableUniqueId { get; }

        /// <summary>
        /// Ctor.
        /// </summary>
        public VariableReferenceRemoved(Guid targetUniqueId, Guid variableUniqueId)
        {
            TargetUniqueId = targetUniqueId;
            VariableUniqueId = variableUniqueId;
        }
    }
}

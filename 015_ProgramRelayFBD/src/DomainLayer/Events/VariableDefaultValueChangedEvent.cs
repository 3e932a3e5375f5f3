using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Возникает в случае когда устанавливается новое значение по умолчанию для переменной
    /// </summary>
    public sealed class VariableDefaultValueChangedEvent : DomainEvent
    {
        /// <summary>
        /// The default value is typed as object because variables of different data types share
        /// this event.
        /// </summary>
        internal VariableDefaultValueChangedEvent(object defaultValue, Guid variableInfoUId)
        {
            DefaultValue = defaultValue;
            VariableInfoUId = variableInfoUId;
        }

        /// <summary>
        /// Представляет новое значение по умолчанию для переменной
        /// </summary>
        public object DefaultValue { get; }

        /// <summary>
        /// Представляет уникальный идентификатор переменной
        /// </summary>
        /// <remarks>
        /// В настоящий момент культурно-ориентированные переменные (<see cref="NetworkVariableStaticProperty"/>) 
        /// этого не поддерживают
        /// </remarks>
        public Guid VariableInfoUId { get; }

        /// <summary>
        /// Признак отмены действия по умолчанию
        /// </summary>
        /// <remarks>
        /// Это внутреннее значение, чисто для того чтобы получить какую ссобытию возможность подписываыть до удаления которое
        /// возможно запретить
        /// </remarks>
        public bool Canceled { get; set; }
    }
}

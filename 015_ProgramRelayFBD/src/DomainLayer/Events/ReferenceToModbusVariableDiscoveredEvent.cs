using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Представляет событие возникающее при обнаружении ссылки на <see cref="ModbusVariableInfo"/> после десериализации данных из файла проекта
    /// </summary>
    public sealed class ReferenceToModbusVariableDiscoveredEvent : DomainEvent
    {
        /// <summary>
        /// A default field handle is rejected, because subscribers need a real field in Target to
        /// write the resolved variable reference into. Note that this constructor takes its
        /// arguments in a different order from the extension module event.
        /// </summary>
        public ReferenceToModbusVariableDiscoveredEvent(Guid variableModelUId, RuntimeFieldHandle fieldHandle, object target)
        {
            if (fieldHandle == default)
                throw new ArgumentNullException(nameof(fieldHandle));

            VariableModelUId = variableModelUId;
            FieldHandle = fieldHandle;
            Target = target;
        }

        /// <summary>
        /// Представляет уникальный идентификатор модели <see cref="IDomainModel"/> порожденной переменной<br></br>
        /// Непосредственно ссылка на которую должна быть найдена
        /// </summary>
        public Guid VariableModelUId { get; }

        /// <summary>
        /// Отдает целевой объект, на который ссылается найденное свойство
        /// </summary>
        public object Target { get; }

        /// <summary>
        /// Отдает дескриптор поля, на которое ссылается найденное свойство
        /// </summary>
        public RuntimeFieldHandle FieldHandle { get; }
    }
}

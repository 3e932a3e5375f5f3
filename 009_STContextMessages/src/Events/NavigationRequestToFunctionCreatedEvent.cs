using CommandProcessor;
using System;

namespace STContext.Messages.Events
{
    /// <summary>
    /// Класс представляет событие о необходимости осуществлении
    /// навигации к функции
    /// </summary>
    public class NavigationRequestToFunctionCreatedEvent : Event
    {
        /// <summary>
        /// Идентификатор функции, куда надо осуществить навигацию
        /// </summary>
        public Guid FunctionUid { get; }

        /// <summary>
        /// Информация о позиции, куда осуществляется навигация
        /// </summary>
        public NavigationData SelectionPosition { get; }

        /// <summary>
        /// Создать экземпляр класса
        /// </summary>
        /// <param name="functionUid">Идентификатор функции, куда надо осуществить навигацию</param>
        /// <param name="selectionPosition">Информация о позиции, куда осуществляется навигация</param>
        public NavigationRequestToFunctionCreatedEvent(Guid functionUid,
                                                       NavigationData selectionPosition)
        {
            // Both values are stored as given; the selection is not checked here.
            FunctionUid = functionUid;
            SelectionPosition = selectionPosition;
        }
    }
}

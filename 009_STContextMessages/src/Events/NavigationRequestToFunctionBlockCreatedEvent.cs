using CommandProcessor;
using System;

namespace STContext.Messages.Events
{
    /// <summary>
    /// Класс представляет событие о необходимости осуществлении
    /// навигации к функциональному блоку
    /// </summary>
    public class NavigationRequestToFunctionBlockCreatedEvent : Event
    {
        /// <summary>
        /// Идентификатор функционального блока
        /// </summary>
        public Guid FunctionBlockUid { get; }

        /// <summary>
        /// Диапазон навигации - начальная и конечная позиции, между которыми надо
        /// выделить объект для навигации
        /// </summary>
        public NavigationData SelectionPosition { get; }

        /// <summary>
        /// Создать экземпляр класса
        /// </summary>
        /// <param name="functionBlockUid">Идентификатор функционального блока</param>
        /// <param name="selectionPosition">Диапазон навигации</param>
        public NavigationRequestToFunctionBlockCreatedEvent(Guid functionBlockUid,
                                                            NavigationData selectionPosition)
        {
            // Both values are stored as given; the selection is not checked here.
            this.FunctionBlockUid = functionBlockUid;
            this.SelectionPosition = selectionPosition;
        }
    }
}

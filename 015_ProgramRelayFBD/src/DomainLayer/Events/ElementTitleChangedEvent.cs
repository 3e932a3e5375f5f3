using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Представляет событие, возникающее при каждом обновлении заголовка элемента
    /// </summary>
    public sealed class ElementTitleChangedEvent : DomainEvent
    {
        /// <summary>
        /// The event carries the element id rather than the element itself, so subscribers find the
        /// element by id. Title is the new text.
        /// </summary>
        public ElementTitleChangedEvent(Guid elementUId, string title)
        {
            ElementUId = elementUId;
            Title = title;
        }

        /// <summary>
        /// Идентификатор элемента
        /// </summary>
        public Guid ElementUId { get; }

        /// <summary>
        /// Текст заголовка
        /// </summary>
        public string Title { get; }
    }
}

using Jalmenex.General;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer
{
    /// <summary>
    /// Обработчик событий
    /// </summary>
    public interface IDomainEventHandler<in TEvent>
        where TEvent : DomainEvent
    {
        /// <summary>
        /// Обрабатывает это событие
        /// </summary>
        /// <param name="event">Это событие</param>
        void Handle(TEvent @event);
    }
}

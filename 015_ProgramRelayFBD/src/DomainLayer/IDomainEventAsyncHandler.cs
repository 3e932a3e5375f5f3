using System.Threading.Tasks;
using Jalmenex.General;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer
{
    /// <summary>
    /// Обработчик асинхронных событий
    /// </summary>
    public interface IDomainEventAsyncHandler<in TEvent>
        where TEvent : DomainEventAsync
    {
        /// <summary>
        /// Обрабатывает это асинхронное событие
        /// </summary>
        /// <param name="event">Это событие</param>
        Task Handle(TEvent @event);
    }
}

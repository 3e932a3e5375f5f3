/*
 * Contract for an object that handles one asynchronous event type by returning a task.
 */
using System.Threading.Tasks;

namespace DomainTemplates
{
    public interface IDomainEventAsyncHandler<in TEvent> where TEvent : DomainEventAsync
    {
        Task Handle(TEvent @event);
    }
}

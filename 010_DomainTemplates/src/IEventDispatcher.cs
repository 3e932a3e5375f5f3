/*
 * Contract for recording synchronous or asynchronous events, with dispatch left to the
 * implementation.
 */
namespace DomainTemplates
{
    public interface IEventDispatcher
    {
        void RecordEvent(DomainEvent @event);
        void RecordEvent(DomainEventAsync @event);
    }
}

/*
 * Contract for an object that handles one synchronous event type in place.
 */
namespace DomainTemplates
{
    public interface IDomainEventHandler<in TEvent> where TEvent : DomainEvent
    {
        void Handle(TEvent @event);
    }
}

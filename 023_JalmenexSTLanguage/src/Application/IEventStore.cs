using System.Collections.Generic;
using DomainTemplates;

namespace Jalmenex.STLanguage.Application
{
    /// <summary>
    /// Collects the domain events raised by aggregates until they are handled.
    /// </summary>
    public interface IEventStore
    {
        void AppendEventToStream(object aggregate, DomainEvent @event);

        IEnumerable<RecordedEvents<TEvent>> GetProjectionByEventType<TEvent>()
            where TEvent : DomainEvent;

        IEnumerable<TEvent> ExtractAllEventsByAggregate<TEvent>(object aggregate)
            where TEvent : DomainEvent;
    }
}

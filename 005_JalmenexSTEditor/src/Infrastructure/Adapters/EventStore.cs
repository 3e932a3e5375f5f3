/*
 * In-memory event log that pairs each domain event with the aggregate it came from. Events can be
 * read grouped by aggregate, or drained for one aggregate and removed as they are read.
 */
using DomainTemplates;

namespace Jalmenex.STEditor.Infrastructure.Adapters;

public sealed class EventStore : Jalmenex.STLanguage.Application.IEventStore
{
    private readonly List<EventWrapper> _events;

    public EventStore()
    {
        _events = new List<EventWrapper>();
    }

    public void AppendEventToStream(object aggregate, DomainEvent @event)
    {
        if (aggregate == null)
        {
            throw new ArgumentNullException(nameof(aggregate));
        }
        if (@event == null)
        {
            throw new ArgumentNullException(nameof(@event));
        }
        
        _events.Add(new EventWrapper(aggregate, @event));
    }

    public IEnumerable<Jalmenex.STLanguage.Application.RecordedEvents<TEvent>> GetProjectionByEventType<TEvent>()
        where TEvent : DomainEvent
    {
        // Deferred query: it runs on each enumeration, and groups use the aggregates' own
        // equality.
        return _events
            .Where(item => item.Event is TEvent)
            .GroupBy(item => item.Aggregate, item => (TEvent)item.Event)
            .Select(item => new Jalmenex.STLanguage.Application.RecordedEvents<TEvent>(item.Key, item.Select(e => e)));
    }

    public IEnumerable<TEvent> ExtractAllEventsByAggregate<TEvent>(object aggregate)
        where TEvent : DomainEvent
    {
        // ToArray snapshots the matches so that removing from _events inside the loop is allowed.
        // Being an iterator, nothing runs until it is enumerated. Each event is removed only when
        // the caller asks for the next item, so stopping early leaves the last yielded event in
        // the store.
        foreach (var ev in _events.Where(item => item.Event is TEvent).ToArray())
        {
            if (Equals(ev.Aggregate, aggregate))
            {
                yield return (TEvent)ev.Event;
                _events.Remove(ev);
            }
        }
    }

    private sealed class EventWrapper
    {
        public EventWrapper(object aggregate, DomainEvent @event)
        {
            Aggregate = aggregate;
            Event = @event;
        }

        public object Aggregate { get; }
        public DomainEvent Event { get; }
    }
}

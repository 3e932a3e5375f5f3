/*
 * Keeps an in-memory list of domain events, each paired with the aggregate object that produced
 * it, in the order they were appended. Queries filter that list by event type and group the
 * matching events by aggregate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer
{
    public sealed class EventStore : IEventStore
    {
        private readonly List<EventWrapper> _events;

        public EventStore()
        {
            _events = new();
        }

        public void AppendEventToStream(object aggregate, DomainEvent @event)
        {
            // A null aggregate or a null event is rejected, so every stored wrapper has both
            // values set.
            if (aggregate is null)
            {
                throw new ArgumentNullException(nameof(aggregate));
            }
            if (@event is null)
            {
                throw new ArgumentNullException(nameof(@event));
            }

            var wrapper = new EventWrapper(aggregate, @event);

            _events.Add(wrapper);
        }

        /// <summary>
        /// The LINQ query is deferred, so it runs when the result is enumerated and includes events
        /// appended after this call. Groups follow each aggregate's first matching event, events in
        /// a group keep append order, and aggregates are matched through their own Equals and
        /// GetHashCode.
        /// </summary>
        public IEnumerable<IGrouping<object, TEvent>> GetProjectionByEventType<TEvent>() where TEvent : DomainEvent
        {
            var grp = _events
                .Where(item => item.Event is TEvent)
                .GroupBy(item => item.Aggregate, item => (TEvent)item.Event);

            return grp;
        }

        /// <summary>
        /// Pairs one event with its aggregate.
        /// </summary>
        private sealed class EventWrapper
        {
            public object Aggregate { get; }
            public DomainEvent Event { get; }

            public EventWrapper(object aggregate, DomainEvent @event)
            {
                Aggregate = aggregate;
                Event = @event;
            }
        }
    }
}

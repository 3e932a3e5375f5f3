/*
 * Appends domain events to an aggregate's stream, and projects stored events of one type grouped
 * by aggregate.
 */
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IEventStore
    {
        void AppendEventToStream(object aggregate, DomainEvent @event);
        IEnumerable<IGrouping<object, TEvent>> GetProjectionByEventType<TEvent>() where TEvent : DomainEvent;
    }
}

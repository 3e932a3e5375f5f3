using System.Collections.Generic;
using System.Linq;
using DomainTemplates;

namespace Jalmenex.STLanguage.Application
{
    /// <summary>
    /// The events of one type raised by one aggregate, in the order they were appended.
    /// </summary>
    public class RecordedEvents<TEvent>
        where TEvent : DomainEvent
    {
        public RecordedEvents(object aggregate, IEnumerable<TEvent> events)
        {
            Aggregate = aggregate;
            Events = events.ToArray();
        }

        public object Aggregate { get; }
        public IReadOnlyCollection<TEvent> Events { get; }
    }
}

/*
 * Queues events in recording order and later passes each one to DomainEvents, which delivers
 * synchronous events directly and awaits asynchronous ones. Instances come from
 * DomainEvents.CreateEventDispatcher, because the constructor is internal.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DomainTemplates
{
    public sealed class DomainEventDispatcher : IEventDispatcher
    {
        private readonly List<object> _events = new List<object>();

        internal DomainEventDispatcher()
        {
        }

        public void RecordEvent(DomainEvent @event)
        {
            _events.Add(@event);
        }

        public void RecordEvent(DomainEventAsync @event)
        {
            _events.Add(@event);
        }

        public async Task Dispatch()
        {
            // Iterating a copy lets handlers record new events during the loop; those events stay
            // queued for the next Dispatch call.
            foreach (object @event in _events.ToArray())
            {
                switch (@event)
                {
                    case DomainEvent syncEvent:
                        DomainEvents.Dispatch(syncEvent);
                        break;
                    case DomainEventAsync asyncEvent:
                        await DomainEvents.Dispatch(asyncEvent);
                        break;
                    default:
                        throw new NotSupportedException();
                }

                // The event is removed only after delivery, so if a handler throws, that event and
                // every later one remain queued for another attempt.
                _events.Remove(@event);
            }
        }
    }
}

/*
 * Event aggregator whose Publish defers delivery. Each event is posted to the caller's
 * synchronization context and dispatched there by an inner EventAggregator, which also holds the
 * handler registrations.
 */
using System.Threading;
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    internal sealed class PostEventAggregator : IEventAggregator
    {
        private readonly IMessageAdapter _messanger;
        private readonly EventAggregator _eventAggregator;

        public PostEventAggregator(IMessageAdapter messanger)
        {
            _messanger = messanger;

            _eventAggregator = new EventAggregator();
        }

        public void Publish(Event @event)
        {
            // Post returns at once, so handlers run later on the context that was current when
            // Publish was called. Their exceptions go to the message adapter instead of to the
            // publisher.
            SynchronizationContext.Current.Post(a =>
            {
                try
                {
                    _eventAggregator.Publish(@event);
                }
                catch (System.Exception ex)
                {
                    _messanger.WriteMessage(ex, null);
                }
            }, null);
        }

        public System.IDisposable RegisterHandler(IEventHandler handler)
        {
            return _eventAggregator.RegisterHandler(handler);
        }

        internal void RemoveAllHandlers()
        {
            _eventAggregator.RemoveAllHandlers();
        }
    }
}

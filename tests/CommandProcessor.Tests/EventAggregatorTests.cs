/*
 * Checks EventAggregator. A registered IEventHandler is expected to get published events only
 * through the aggregator's SynchronizationContext, not during Publish itself, and to get none once
 * its registration is disposed. QueuedContext holds posted work until RunPosted, so a test can see
 * that nothing runs before the queue is drained. The tests also expect a second handler of the
 * same type to be refused, and an exception from a handler to reach the IEventHandlingErrorLogger
 * as its innermost exception.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace CommandProcessor.Tests
{
    public class EventAggregatorTests
    {
        private sealed class Started : Event
        {
        }

        private sealed class Stopped : Event
        {
        }

        /// <summary>
        /// Keeps posted work until the test runs it, as a UI thread's message loop would.
        /// </summary>
        private sealed class QueuedContext : SynchronizationContext
        {
            private readonly Queue<Action> _posted = new Queue<Action>();

            /// <summary>
            /// Only Post is overridden. Send still goes to the base class, which runs the callback
            /// at once.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => _posted.Enqueue(() => d(state));

            public void RunPosted()
            {
                // The loop runs until the queue is empty, so work posted while earlier work runs
                // also runs in this call.
                while (_posted.Count > 0)
                    _posted.Dequeue()();
            }
        }

        private sealed class StartedHandler : IEventHandler
        {
            public List<Event> Received { get; } = new List<Event>();

            public void Handle(Event @event)
            {
                // The handler keeps only Started itself, so Stopped is left out whether or not it
                // is delivered.
                if (@event is Started)
                    Received.Add(@event);
            }
        }

        private sealed class FailingHandler : IEventHandler
        {
            public void Handle(Event @event) => throw new InvalidOperationException("outer", new TimeoutException("inner"));
        }

        private sealed class Logger : IEventHandlingErrorLogger
        {
            public List<Exception> Written { get; } = new List<Exception>();

            public void Write(Exception ex) => Written.Add(ex);
        }

        [Fact]
        public void Publish_ReachesRegisteredHandlersOnTheContext_AndNotAfterDispose()
        {
            var context = new QueuedContext();
            var aggregator = new EventAggregator { Context = context };
            var handler = new StartedHandler();
            var registration = aggregator.RegisterHandler(handler);

            var started = new Started();
            aggregator.Publish(started);
            aggregator.Publish(new Stopped());
            // Both publishes are only queued so far, and nothing reaches the handler until
            // RunPosted.
            Assert.Empty(handler.Received);
            context.RunPosted();
            Assert.Equal(new Event[] { started }, handler.Received);

            registration.Dispose();
            aggregator.Publish(new Started());
            context.RunPosted();
            // The count is still one because the disposed registration got no second Started.
            Assert.Single(handler.Received);
        }

        [Fact]
        public void RegisterHandler_RefusesASecondHandlerOfOneType()
        {
            var aggregator = new EventAggregator();
            aggregator.RegisterHandler(new StartedHandler());

            // The two handlers are separate instances of one type, and the second registration is
            // expected to throw.
            Assert.Throws<InvalidOperationException>(() => aggregator.RegisterHandler(new StartedHandler()));
        }

        [Fact]
        public void Publish_HandlerThatThrows_ReachesTheErrorLogger()
        {
            var context = new QueuedContext();
            var logger = new Logger();
            var aggregator = new EventAggregator { Context = context, Logger = logger };
            aggregator.RegisterHandler(new FailingHandler());

            aggregator.Publish(new Started());
            context.RunPosted();

            // Exactly one exception is expected, and it is the inner TimeoutException rather than
            // the outer InvalidOperationException.
            Assert.Equal("inner", Assert.IsType<TimeoutException>(Assert.Single(logger.Written)).Message);
        }
    }
}

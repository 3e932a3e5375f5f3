/*
 * Checks the static DomainEvents registry. Handlers registered for an event type are expected to
 * run newest first, a handler that sets Handled stops the rest, and disposing the object a
 * registration returns removes it. Further tests cover ReplaceEvent, RaiseAsync awaiting async
 * handlers one after another, DomainEventDispatcher holding recorded events until Dispatch, Union
 * joining removers, and removing one of two registrations of the same method. The registry is
 * shared, so each test raises its own event type and no test's handlers see another test's events.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DomainTemplates;
using Xunit;

namespace DomainTemplates.Tests
{
    public class DomainEventsTests
    {
        private sealed class Raised : DomainEvent
        {
            public string Text { get; set; }
        }

        private sealed class Replaced : DomainEvent
        {
            public string Text { get; set; }
        }

        private sealed class Recorded : DomainEvent
        {
        }

        private sealed class Unioned : DomainEvent
        {
        }

        private sealed class AsyncRaised : DomainEventAsync
        {
        }

        private sealed class Ordered : DomainEvent
        {
        }

        [Fact]
        public void Raise_ReachesNewestHandlerFirst_AndHandledStopsTheRest()
        {
            var calls = new List<string>();
            using (DomainEvents.RegisterHandler<Raised>(e => calls.Add("first")))
            using (DomainEvents.RegisterHandler<Raised>(e => { calls.Add("second"); e.Handled = e.Text == "stop"; }))
            {
                // The "go" event reaches the newer handler and then the older one. The "stop"
                // event sets Handled in the newer handler, so the older one is skipped.
                DomainEvents.Raise(new Raised { Text = "go" });
                DomainEvents.Raise(new Raised { Text = "stop" });
            }

            // Both registrations are disposed by now, so nothing is added and the list stays
            // second, first, second.
            DomainEvents.Raise(new Raised { Text = "after dispose" });
            Assert.Equal(new[] { "second", "first", "second" }, calls);
        }

        [Fact]
        public void ReplaceEvent_GivesLaterHandlersTheNewEvent()
        {
            string seen = null;
            using (DomainEvents.RegisterHandler<Replaced>(e => seen = e.Text))
            using (DomainEvents.ReplaceEvent<Replaced>(e => new Replaced { Text = e.Text + "!" }))
            {
                DomainEvents.Raise(new Replaced { Text = "a" });
            }

            Assert.Equal("a!", seen);
        }

        [Fact]
        public async Task RaiseAsync_RunsAsyncHandlersOneAfterAnother()
        {
            var calls = new List<string>();
            // The newer handler waits longer. Seeing it first shows that handlers run newest first
            // and each is awaited before the next starts.
            using (DomainEvents.RegisterAsyncHandler<AsyncRaised>(async e => { await Task.Delay(1); calls.Add("older"); }))
            using (DomainEvents.RegisterAsyncHandler<AsyncRaised>(async e => { await Task.Delay(20); calls.Add("newer"); }))
            {
                await DomainEvents.RaiseAsync(new AsyncRaised());
            }

            Assert.Equal(new[] { "newer", "older" }, calls);
        }

        [Fact]
        public async Task Dispatcher_HoldsRecordedEventsUntilDispatch()
        {
            int count = 0;
            using (DomainEvents.RegisterHandler<Recorded>(e => count++))
            {
                DomainEventDispatcher dispatcher = DomainEvents.CreateEventDispatcher();
                dispatcher.RecordEvent(new Recorded());
                dispatcher.RecordEvent(new Recorded());
                Assert.Equal(0, count);

                await dispatcher.Dispatch();
                // The second Dispatch is expected to add nothing, so the count stays at 2.
                await dispatcher.Dispatch();
            }

            Assert.Equal(2, count);
        }

        [Fact]
        public void Union_RemovesEveryRegistrationOnOneDispose()
        {
            int count = 0;
            // Union gives one remover for both registrations. The first raise counts 2, and the
            // raise after Dispose counts none.
            var remover = DomainEvents.RegisterHandler<Unioned>(e => count++)
                .Union(DomainEvents.RegisterHandler<Unioned>(e => count++));
            DomainEvents.Raise(new Unioned());

            remover.Dispose();
            DomainEvents.Raise(new Unioned());

            Assert.Equal(2, count);
        }

        [Fact]
        public void Remover_RemovesOnlyItsOwnRegistration_OfAMethodRegisteredTwice()
        {
            var calls = new List<string>();
            void H(Ordered e) => calls.Add("H");
            void G(Ordered e) => calls.Add("G");
            var olderH = DomainEvents.RegisterHandler<Ordered>(H);
            using (DomainEvents.RegisterHandler<Ordered>(G))
            using (DomainEvents.RegisterHandler<Ordered>(H))
            {
                // The registrations are H, G, H from oldest to newest. Disposing the older H twice
                // is expected to remove only that one, so the raise calls the newer H and then G.
                olderH.Dispose();
                olderH.Dispose();
                DomainEvents.Raise(new Ordered());
            }

            Assert.Equal(new[] { "H", "G" }, calls);
        }
    }
}

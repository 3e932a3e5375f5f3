/*
 * Keeps one process-wide list of handler delegates, guarded by a lock, and delivers events to
 * them. Each registration method puts a private copy of its delegate at the front of the list and
 * returns a remover that takes out that copy when disposed. Synchronous raising filters a snapshot
 * of the list for the event type and runs the matches in list order, newest first; a replace
 * delegate can swap the event that later delegates see. Asynchronous raising runs the matching
 * handlers one after another, starting each when the previous task finishes, and any handler can
 * stop the rest by setting Handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DomainTemplates
{
    /// <summary>
    /// Event Dispatcher
    /// </summary>
    public static class DomainEvents
    {
        /// <summary>
        /// Holds HandleDelegate, ReplaceDelegate and Func&lt;T, Task&gt; registrations together,
        /// and the raising code tells them apart by delegate type. Every read and write of the list
        /// happens under _lockObject.
        /// </summary>
        private static readonly List<Delegate> _actions = new List<Delegate>();

        private static readonly object _lockObject = new object();

        public static DomainEventDispatcher CreateEventDispatcher()
        {
            return new DomainEventDispatcher();
        }

        /// <summary>
        /// The in modifier lets a handler registered for a base event type also match derived
        /// events in the `is` tests below.
        /// </summary>
        public delegate void HandleDelegate<in T>(T @event) where T : DomainEvent;

        /// <summary>
        /// Returns the event that later delegates receive, which may be a different instance from
        /// the one passed in.
        /// </summary>
        public delegate T ReplaceDelegate<T>(T @event) where T : DomainEvent;

        /// <summary>
        /// Disposing the returned remover unregisters this registration alone, even where the same
        /// method is registered more than once.
        /// </summary>
        public static DomainEventRegistrationRemover RegisterHandler<T>(HandleDelegate<T> action) where T : DomainEvent
        {
            return AddDelegate(action);
        }

        public static DomainEventRegistrationRemover ReplaceEvent<T>(ReplaceDelegate<T> action) where T : DomainEvent
        {
            return AddDelegate(action);
        }

        /// <summary>
        /// Stored as Func&lt;T, Task&gt;, which is the shape that RaiseAsync and the asynchronous
        /// Dispatch look for.
        /// </summary>
        public static DomainEventRegistrationRemover RegisterAsyncHandler<T>(Func<T, Task> func)
            where T : DomainEventAsync
        {
            return AddDelegate(func);
        }

        /// <summary>
        /// Raise (or publish) an event
        /// </summary>
        public static void Raise<T>(T args) where T : DomainEvent
        {
            // The snapshot is taken here, so handlers added or removed during the raise do not
            // affect this call.
            ICollection<Delegate> synchronousDelegates = GetSynchronousDelegates<T>(_actions);

            RaiseEvent(args, synchronousDelegates);
        }

        public static void RaiseWithDeferredCreation<T>(Func<T> createEvent) where T : DomainEvent
        {
            ICollection<Delegate> synchronousDelegates = GetSynchronousDelegates<T>(_actions);
            // The factory runs only when at least one delegate matches, so no event is built when
            // nobody listens.
            if (synchronousDelegates.Count == 0)
            {
                return;
            }

            RaiseEvent(createEvent(), synchronousDelegates);
        }

        /// <summary>
        /// Dispatch the provided events to the set of define d handlers
        /// </summary>
        public static void Dispatch(IEnumerable<DomainEvent> events)
        {
            foreach (DomainEvent @event in events)
            {
                // Delegates are chosen by each event's runtime type, not by the static DomainEvent
                // type of the sequence.
                IEnumerable<Delegate> synchronousDelegates = GetSynchronousDelegates(@event.GetType(), _actions);

                RaiseEvent(@event, synchronousDelegates);
            }
        }

        internal static void Dispatch(DomainEvent @event)
        {
            IEnumerable<Delegate> synchronousDelegates = GetSynchronousDelegates(@event.GetType(), _actions);

            RaiseEvent(@event, synchronousDelegates);
        }

        internal static async Task Dispatch(DomainEventAsync @event)
        {
            List<Delegate> actionsCopy;
            lock (_lockObject)
            {
                // Copying under the lock lets the awaits below run without holding it.
                actionsCopy = _actions.ToList();
            }

            // Matches the exact event type. A handler that sets Handled stops the ones after it.
            IEnumerable<Delegate> handlers = actionsCopy
                .Where(item => item.GetType().GenericTypeArguments[0] == @event.GetType());

            foreach (Delegate handler in handlers)
            {
                if (@event.Handled)
                {
                    break;
                }

                // DynamicInvoke passes the event by reflection, and the returned Task is awaited
                // before the next handler starts.
                await (Task)handler.DynamicInvoke(@event);
            }
        }

        /// <summary>
        /// The returned task completes when all handlers have run or one has set Handled. It faults
        /// on the first handler failure, and the later handlers then do not run.
        /// </summary>
        public static Task RaiseAsync<T>(T @event) where T : DomainEventAsync
        {
            var tcs = new TaskCompletionSource<bool>();

            List<Func<T, Task>> funcs;
            lock(_lockObject)
            {
                // OfType also picks up a Func registered for a base event type, because Func is
                // contravariant in its argument.
                funcs = _actions.OfType<Func<T, Task>>().ToList();
            }

            var enumerator = funcs.GetEnumerator();
            RunSequentially(enumerator, @event, tcs);
            var task = tcs.Task;
            // This continuation disposes the enumerator once the chain ends; the caller receives
            // tcs.Task rather than the continuation.
            task.ContinueWith(t => enumerator.Dispose());
            return task;
        }

        public static Task RaiseWithDeferredCreationAsync<T>(Func<T> createEvent) where T : DomainEventAsync
        {
            List<Func<T, Task>> handlers;
            lock(_lockObject)
            {
                handlers = _actions.OfType<Func<T, Task>>().ToList();
            }

            // When no handler exists, the factory is never called and an already completed task is
            // returned.
            if(!handlers.Any())
            {
                return Task.CompletedTask;
            }

            var @event = createEvent();

            var tcs = new TaskCompletionSource<bool>();
            var enumerator = handlers.GetEnumerator();
            RunSequentially(enumerator, @event, tcs);
            var task = tcs.Task;
            task.ContinueWith(t => enumerator.Dispose());
            return task;
        }

        /// <summary>
        /// Moves through the handlers by recursion in continuations, so handlers never overlap.
        /// Example with handlers A and B: A runs; when its task completes, the continuation checks
        /// Handled and B runs; then MoveNext returns false and the source is given true.
        /// </summary>
        private static void RunSequentially<T>(IEnumerator<Delegate> enumerator, T ev, TaskCompletionSource<bool> taskSource)
            where T : DomainEventAsync
        {
            try
            {
                // Handled is checked before each handler, so a handler that sets it prevents the
                // rest from running.
                if (ev.Handled || !enumerator.MoveNext())
                {
                    taskSource.TrySetResult(true);
                    return;
                }

                if (!(enumerator.Current is Func<T, Task> fun))
                {
                    throw new NotSupportedException();
                }

                // ExecuteSynchronously runs the continuation on the thread that completed the
                // handler's task where possible, instead of queuing it.
                fun(ev).ContinueWith(t =>
                {
                    // t.Exception is an AggregateException wrapping the handler's failure. A
                    // cancelled task has none, so the chain moves on to the next handler.
                    if (t.Exception != null)
                    {
                        taskSource.TrySetException(t.Exception);
                        return;
                    }

                    RunSequentially(enumerator, ev, taskSource);
                }, TaskContinuationOptions.ExecuteSynchronously);
            }
            catch (Exception ex)
            {
                // Catches a handler that throws before returning its task, and turns that into a
                // faulted result instead of an exception for the caller.
                taskSource.TrySetException(ex);
            }
        }

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <typeparam name="T">The event type</typeparam>
        /// <param name="event">The event</param>
        /// <param name="actions">delegates</param>
        private static void RaiseEvent<T>(T @event, IEnumerable<Delegate> actions) where T : DomainEvent
        {
            foreach (Delegate action in actions)
            {
                // The check runs before each delegate, so setting Handled in one delegate stops
                // all later ones, including after a replacement.
                if (@event.Handled)
                {
                    return;
                }

                if (action is HandleDelegate<T> handleDelegate)
                {
                    handleDelegate(@event);
                }
                else if (action is ReplaceDelegate<T> replaceDelegate)
                {
                    // Later delegates and the Handled check see the returned event; the caller's
                    // own variable still refers to the original event.
                    @event = replaceDelegate(@event);
                }
            }
        }

        private static ICollection<Delegate> GetSynchronousDelegates<T>(IEnumerable<Delegate> actions)
            where T : DomainEvent
        {
            List<Delegate> actionsCopy;
            lock(_lockObject)
            {
                // Only the two synchronous delegate shapes for T pass the filter, and the result
                // is a list copied under the lock.
                actionsCopy = actions.Where(item => item is HandleDelegate<T> || item is ReplaceDelegate<T>).ToList();
            }
            return actionsCopy;
        }

        internal static void RaiseEvent(DomainEvent @event, IEnumerable<Delegate> actions)
        {
            foreach (Delegate action in actions)
            {
                if (@event.Handled)
                {
                    return;
                }

                // Type.Name of a generic type leaves out its type arguments, so these comparisons
                // match any HandleDelegate or ReplaceDelegate whatever its event type.
                string typeName = action.GetType().Name;
                if (typeName == typeof(HandleDelegate<DomainEvent>).Name)
                {
                    action.DynamicInvoke(@event);
                }
                else if (typeName == typeof(ReplaceDelegate<DomainEvent>).Name)
                {
                    // The replacement becomes the event for the remaining delegates and their
                    // Handled checks.
                    @event = (DomainEvent)action.DynamicInvoke(@event);
                }
            }
        }

        /// <summary>
        /// Awaits each delegate in the given order and stops once Handled is set.
        /// </summary>
        internal static async Task RaiseAsyncEvent(DomainEventAsync @event, IEnumerable<Delegate> actions)
        {
            foreach (Delegate action in actions)
            {
                if (@event.Handled)
                {
                    break;
                }

                await (Task)action.DynamicInvoke(@event);
            }
        }

        internal static IEnumerable<Delegate> GetSynchronousDelegates(Type eventType, IEnumerable<Delegate> actions)
        {
            List<Delegate> actionsCopy;
            lock(_lockObject)
            {
                // Compares the first generic argument's full name, ignoring case, so registrations
                // for a base event type are not found. The caller's sequence is enumerated inside
                // the lock.
                actionsCopy = actions.Where(item => string.Equals(item.GetType().GenericTypeArguments[0].FullName, eventType.FullName,
                                                System.StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            return actionsCopy;
        }

        private static DomainEventRegistrationRemover AddDelegate(Delegate action)
        {
            // Each registration holds its own copy, which its remover finds by reference.
            Delegate registration = (Delegate)action.Clone();
            lock(_lockObject)
            {
                // Inserting at index 0 makes the newest registration run first: register A and
                // then B, and a raise calls B before A.
                _actions.Insert(0, registration);
            }
            return new DomainEventRegistrationRemover(() => RemoveDelegate(registration));
        }

        private static void RemoveDelegate(Delegate action)
        {
            lock(_lockObject)
            {
                // Matching by reference makes a second Dispose harmless, because the copy is
                // already gone and nothing else matches it.
                _actions.RemoveAll(item => ReferenceEquals(item, action));
            }
        }

        /// <summary>
        /// Undoes one registration and, through _next, every remover merged behind it.
        /// </summary>
        public sealed class DomainEventRegistrationRemover : IDisposable
        {
            private readonly Action _callOnDispose;
            /// <summary>
            /// Union sets this on the remover passed in, and a non-null value marks that remover as
            /// already merged.
            /// </summary>
            private DomainEventRegistrationRemover _next;

            internal DomainEventRegistrationRemover(Action callOnDispose)
            {
                this._callOnDispose = callOnDispose ?? throw new ArgumentNullException(nameof(callOnDispose));
            }

            /// <summary>
            /// Example: a.Union(b) returns b with b._next set to a, and b.Union(c) then returns c,
            /// so disposing c removes c, then b, then a. A call of c.Union(b) throws instead,
            /// because b is already linked.
            /// </summary>
            public DomainEventRegistrationRemover Union(DomainEventRegistrationRemover unsubscriber)
            {
                if (unsubscriber._next != null)
                {
                    throw new DomainEventRegistrationRemoverHasAlreadyBeenMergedException();
                }

                unsubscriber._next = this;

                return unsubscriber;
            }

            public void Dispose()
            {
                // This registration is removed before the merged ones, so if removing it throws,
                // the rest of the chain is not reached.
                this._callOnDispose();
                _next?.Dispose();
            }
        }
    }
}

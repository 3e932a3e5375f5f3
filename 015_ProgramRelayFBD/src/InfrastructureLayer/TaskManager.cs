/*
 * Debounces work: each request stores its token source in place of the previous request's and
 * cancels that one, waits out a delay, and proceeds only if nothing newer arrived meanwhile.
 * StartTaskWithDelay creates its own source per call, runs the callback itself and swallows only
 * cancellation failures from it. StartTaskWithDelayAsync takes the caller's source and only
 * reports whether the wait finished uncancelled. Both methods share one stored source, so a call
 * to either cancels a pending wait in the other.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.General;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer
{
    internal sealed class TaskManager : ITaskManager
    {
        private CancellationTokenSource _cancellationSource;

        public async Task StartTaskWithDelay(Func<CancellationToken,Task> callback, int timeout, CancellationToken cancellationToken)
        {
            // A request that a newer one has cancelled before it starts leaves the newer one's
            // delay running.
            if (cancellationToken.IsCancellationRequested)
                return;

            using (var requestSource = new CancellationTokenSource())
            {
                // Cancelling the replaced source fires its registration, which cancels that
                // request's completion source and ends its wait early.
                Interlocked.Exchange(ref _cancellationSource, requestSource)?.TryCancel();
                var token = requestSource.Token;

                var taskSource = new TaskCompletionSource<bool>();
                using (token.Register(() => taskSource.SetCanceled()))
                {
                    // The delay watches the caller's token, while the completion source watches
                    // for a newer request; whichever finishes first ends the wait without
                    // throwing.
                    var tasks = new[] { Task.Delay(timeout, cancellationToken), taskSource.Task };
                    await Task.Factory.WhenAny(tasks).WithAggregatedExceptions();
                
                    // Returns without running the callback if either the caller cancelled or a
                    // newer request took over during the delay.
                    if (cancellationToken.IsCancellationRequested || taskSource.Task.IsCanceled)
                        return;

                    var task = callback?.Invoke(cancellationToken);
                    if (task == null)
                        return;

                    try
                    {
                        await task.WithAggregatedExceptions().ConfigureAwait(false);
                    }
                    catch (AggregateException exception)
                    {
                        // Handle swallows cancellation exceptions and rethrows any others in a new
                        // AggregateException.
                        exception.Handle(item => item is OperationCanceledException);
                    }
                }
            }
        }

        public async Task<bool> StartTaskWithDelayAsync(int timeout, CancellationTokenSource cancellationSource)
        {
            Interlocked.Exchange(ref _cancellationSource, cancellationSource)?.TryCancel();
            // A zero timeout still cancels the previous request before reporting success
            // immediately.
            if (timeout == 0)
                return true;

            try
            {
                var token = cancellationSource.Token;

                var taskSource = new TaskCompletionSource<bool>();
                using (token.Register(() => taskSource.SetCanceled()))
                {
                    var tasks = new[] { Task.Delay(timeout, token), taskSource.Task };
                    await Task.Factory.WhenAny(tasks).WithAggregatedExceptions().ConfigureAwait(false);

                    // True only if the full delay elapsed with neither the caller's source nor a
                    // newer request cancelling it.
                    return !token.IsCancellationRequested && !taskSource.Task.IsCanceled;
                }
            }
            catch (ObjectDisposedException)
            { }

            return false;
        }
    }
}

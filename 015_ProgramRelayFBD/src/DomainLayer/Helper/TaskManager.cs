/*
 * Debounces asynchronous work. Each call to StartTaskWithDelay cancels the call still waiting
 * before it, waits for the timeout, and runs the callback only if no newer call arrived in the
 * meantime. The shared _сancellationSource holds the token source of the latest call and is
 * swapped atomically.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.General;

namespace ProgramRelayFBD.DomainLayer.Helper
{
    internal sealed class TaskManager
    {
        private CancellationTokenSource _сancellationSource;

        internal async Task StartTaskWithDelay(Func<CancellationToken, Task> callback, int timeout,
            CancellationToken cancellationToken)
        {
            using (var startToken = new CancellationTokenSource())
            {
                // The atomic swap installs this call's source and cancels the previous one, so the
                // earlier call returns without running its callback.
                Interlocked.Exchange(ref _сancellationSource, startToken)?.TryCancel();

                // Taken from this call's own source, so a newer call's swap cannot change it.
                var parentToken = startToken.Token;
                var taskSource = new TaskCompletionSource<bool>();
                // Cancellation completes taskSource as canceled, so WhenAny finishes early with
                // tasks[1].
                using (parentToken.Register(() => taskSource.SetCanceled()))
                {
                    var tasks = new[]
                    {
                        new TaskCompletionSource<bool>().Delay(timeout, CancellationToken.None),
                        taskSource.Task
                    };

                    var result = await Task.Factory.WhenAny(tasks).WithAggregatedExceptions();
                    if (result == tasks[1])
                    {
                        // перезапуск задачи, так как была вызвана отмена из вне
                        return;
                    }

                    // The callback gets the caller's token, not the debounce token, so a later
                    // call does not cancel a callback that has already started.
                    var task = callback?.Invoke(cancellationToken);
                    if (task != null)
                    {
                        await task.WithAggregatedExceptions();
                    }
                }
            }
        }
    }
}

/*
 * Serialises asynchronous jobs: starting one cancels the previous token source, waits for the
 * previous task to finish, and only then invokes the new callback. Separate stored sources track
 * low- and high-priority work. A low-priority start cancels only the previous low-priority source.
 * A priority start cancels the current low-priority source and the previous high-priority one. The
 * single current task is swapped after each callback starts, and its failures are swallowed when
 * the next caller waits on it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.General;

namespace ProgramRelayFBD.InfrastructureLayer
{
    internal sealed class TaskLauncher : ApplicationLayer.ITaskLauncher
    {
        private CancellationTokenSource _cancellationLowTaskPriority;
        private CancellationTokenSource _cancellationHighTaskPriority;

        /// <summary>
        /// Starts as a completed task, so the first caller's wait returns immediately.
        /// </summary>
        private Task _task = Task.FromResult(false);

        public async Task<TResult> CancelPreviousTaskAndRunNext<TResult>(Func<Task<TResult>> callback, CancellationTokenSource cancellationSource)
        {
            await this.CancelPreviousTask(cancellationSource, TaskPriority.LowPriority);

            var task = callback.Invoke();
            this.SetCurrentTask(task);

            return await task.WithAggregatedExceptions().ConfigureAwait(false);
        }

        public Task CancelPreviousTaskAndRunNext(Func<Task> callback, CancellationTokenSource cancellationSource)
        {
            return this.CancelPreviousTaskAndRunNext(callback, cancellationSource, TaskPriority.LowPriority);
        }

        public Task CancelPreviousAndRunPriorityTask(Func<Task> callback, CancellationTokenSource cancellationSource)
        {
            return this.CancelPreviousTaskAndRunNext(callback, cancellationSource, TaskPriority.HighPriority);
        }

        private async Task CancelPreviousTaskAndRunNext(Func<Task> callback, CancellationTokenSource cancellationSource,
            TaskPriority priority)
        {
            await this.CancelPreviousTask(cancellationSource, priority);

            var task = callback.Invoke();
            this.SetCurrentTask(task);

            await task.WithAggregatedExceptions().ConfigureAwait(false);
        }

        private async Task CancelPreviousTask(CancellationTokenSource cancellationSource, TaskPriority priority)
        {
            switch (priority)
            {
                case TaskPriority.LowPriority:
                    // Exchange stores the caller's source and returns the one it replaced, which
                    // is then cancelled; on the first call it returns null and nothing is
                    // cancelled.
                    Interlocked.Exchange(ref _cancellationLowTaskPriority, cancellationSource)?.TryCancel();
                    break;

                case TaskPriority.HighPriority:
                    // A priority start cancels pending low-priority work but leaves the stored
                    // low-priority source in place.
                    this._cancellationLowTaskPriority?.TryCancel();
                    Interlocked.Exchange(ref _cancellationHighTaskPriority, cancellationSource)?.TryCancel();
                    break;
            }

            try
            {
                // Any exception from the previous task, including its cancellation, is ignored
                // here because it belongs to that task's own caller.
                await this._task.ConfigureAwait(false);
            }
            catch (Exception)
            { }
        }

        private void SetCurrentTask(Task task)
        {
            Interlocked.Exchange(ref _task, task);
        }

        private enum TaskPriority
        {
            LowPriority,
            HighPriority,
        }
    }
}

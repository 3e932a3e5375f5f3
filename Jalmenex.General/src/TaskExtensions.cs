using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Jalmenex.General
{
    /// <summary>
    /// Helpers for tasks, cancellation and thread cultures.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// A task that ends with the given one; awaiting it throws the whole AggregateException of
        /// a failure instead of its first inner exception.
        /// </summary>
        public static Task WithAggregatedExceptions(this Task task)
        {
            return task.ContinueWith(
                completed => completed.IsFaulted ? Task.FromException(completed.Exception) : completed,
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default).Unwrap();
        }

        /// <summary>
        /// A task that ends with the given one; awaiting it throws the whole AggregateException of
        /// a failure instead of its first inner exception.
        /// </summary>
        public static Task<T> WithAggregatedExceptions<T>(this Task<T> task)
        {
            return task.ContinueWith(
                completed => completed.IsFaulted ? Task.FromException<T>(completed.Exception) : completed,
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default).Unwrap();
        }

        /// <summary>
        /// A task of the factory that ends when all the tasks have ended and fails with all their
        /// exceptions; with no tasks it has already ended.
        /// </summary>
        public static Task WhenAll(this TaskFactory factory, IEnumerable<Task> tasks)
        {
            var array = tasks.ToArray();
            if (array.Length == 0)
                return Task.FromResult(true);

            return factory.ContinueWhenAll(array, Task.WhenAll, CancellationToken.None,
                TaskContinuationOptions.ExecuteSynchronously, factory.Scheduler ?? TaskScheduler.Current).Unwrap();
        }

        public static Task<T> GetCompletedTask<T>(T result)
        {
            return Task.FromResult(result);
        }

        /// <summary>
        /// Completes the task of the given source with the result and returns it.
        /// </summary>
        public static Task<T> GetCompletedTask<T>(TaskCompletionSource<T> completionSource, T result)
        {
            completionSource.SetResult(result);
            return completionSource.Task;
        }

        /// <summary>
        /// Completes the task of the given source after the delay, or cancels it when the token
        /// is cancelled first, and returns it.
        /// </summary>
        public static Task Delay(TaskCompletionSource<bool> completionSource, int millisecondsDelay, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                completionSource.TrySetCanceled();
                return completionSource.Task;
            }

            Timer timer = null;
            CancellationTokenRegistration registration = default;
            timer = new Timer(_ =>
            {
                registration.Dispose();
                timer.Dispose();
                completionSource.TrySetResult(true);
            }, null, Timeout.Infinite, Timeout.Infinite);
            registration = cancellationToken.Register(() =>
            {
                timer.Dispose();
                completionSource.TrySetCanceled();
            });
            timer.Change(millisecondsDelay, Timeout.Infinite);
            return completionSource.Task;
        }

        /// <summary>
        /// Cancels the source; false when it was already disposed.
        /// </summary>
        public static bool TryCancel(this CancellationTokenSource cancellationTokenSource)
        {
            try
            {
                cancellationTokenSource.Cancel();
                return true;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the culture of the thread and the default culture of the threads started later.
        /// </summary>
        public static void SetDefaultCultureForAllThreads(Thread thread, CultureInfo culture)
        {
            thread.CurrentCulture = culture;
            thread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }
}

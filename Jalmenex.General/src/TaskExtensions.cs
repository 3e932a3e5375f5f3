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

        /// <summary>
        /// A task of the factory that ends with the first of the tasks to end and gives it.
        /// </summary>
        public static Task<Task> WhenAny(this TaskFactory factory, params Task[] tasks)
        {
            return factory.ContinueWhenAny(tasks, completed => completed, CancellationToken.None,
                TaskContinuationOptions.ExecuteSynchronously, factory.Scheduler ?? TaskScheduler.Current);
        }

        public static Task<Task> WhenAny(this TaskFactory factory, IEnumerable<Task> tasks)
        {
            return factory.WhenAny(tasks.ToArray());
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
        public static void SetDefaultCultureForAllThreads(this Thread thread, CultureInfo culture)
        {
            thread.CurrentCulture = culture;
            thread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }
}

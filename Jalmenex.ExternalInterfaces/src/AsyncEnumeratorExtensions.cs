using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wintellect.Threading.AsyncProgModel;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Joins the iterators driven by AsyncEnumerator with tasks: an iterator runs as a task, and an
    /// iterator waits for a task by yielding.
    /// </summary>
    public static class AsyncEnumeratorExtensions
    {
        /// <summary>
        /// Runs the iterator; the task ends when the iterator ends.
        /// </summary>
        public static Task FromAsyncEnumerator(this TaskFactory factory, Func<AsyncEnumerator, IEnumerator<int>> iterator)
        {
            var ae = new AsyncEnumerator();
            return factory.FromAsync(ae.BeginExecute(iterator(ae), null), ae.EndExecute);
        }

        /// <summary>
        /// Runs the iterator; the task's result is the result the iterator set.
        /// </summary>
        public static Task<T> FromAsyncEnumerator<T>(this TaskFactory<T> factory, Func<AsyncEnumerator<T>, IEnumerator<int>> iterator)
        {
            var ae = new AsyncEnumerator<T>();
            return factory.FromAsync(ae.BeginExecute(iterator(ae), null), ae.EndExecute);
        }

        /// <summary>
        /// Hands the task's end to the iterator; the iterator yields the returned count and then takes
        /// the task with GetTaskResult.
        /// </summary>
        public static int WithAwaiter(this Task task, AsyncEnumerator ae)
        {
            AsyncCallback end = ae.End();
            task.ContinueWith(t => end(t), TaskContinuationOptions.ExecuteSynchronously);
            return 1;
        }

        /// <summary>
        /// Takes the task that ended and throws what it threw.
        /// </summary>
        public static void GetTaskResult(this AsyncEnumerator ae)
        {
            ((Task)ae.DequeueAsyncResult()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Takes the task that ended and returns its result, or throws what it threw.
        /// </summary>
        public static T GetTaskResult<T>(this AsyncEnumerator ae)
        {
            return ((Task<T>)ae.DequeueAsyncResult()).GetAwaiter().GetResult();
        }
    }
}

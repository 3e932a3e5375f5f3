/*
 * Awaitables that make await rethrow a task's AggregateException whole rather than its first inner
 * exception. Each instance is its own awaiter: GetAwaiter returns this, IsCompleted and
 * OnCompleted defer to the wrapped task, and GetResult turns the finished task's state into a
 * result or an exception. ConfigureAwait returns a new instance and leaves the original unchanged;
 * the public constructors resume on the captured context.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Jalmenex.General
{
    /// <summary>
    /// Awaits a task and, when it fails or is cancelled, throws its whole AggregateException instead
    /// of the first inner exception.
    /// </summary>
    public sealed class AggregatedExceptionAwaiter : INotifyCompletion
    {
        private readonly Task _task;
        private readonly bool _continueOnCapturedContext;

        public AggregatedExceptionAwaiter(Task task) : this(task, true)
        {
        }

        private AggregatedExceptionAwaiter(Task task, bool continueOnCapturedContext)
        {
            _task = task ?? throw new ArgumentNullException(nameof(task));
            _continueOnCapturedContext = continueOnCapturedContext;
        }

        public bool IsCompleted => _task.IsCompleted;

        public AggregatedExceptionAwaiter ConfigureAwait(bool continueOnCapturedContext)
        {
            return new AggregatedExceptionAwaiter(_task, continueOnCapturedContext);
        }

        public AggregatedExceptionAwaiter GetAwaiter()
        {
            return this;
        }

        public void OnCompleted(Action continuation)
        {
            // The continuation is scheduled by the task's own configured awaiter, so the
            // captured-context choice is applied there.
            _task.ConfigureAwait(_continueOnCapturedContext).GetAwaiter().OnCompleted(continuation);
        }

        public void GetResult()
        {
            // Throwing the AggregateException itself keeps every inner exception; a plain await of
            // the task would rethrow only the first.
            if (_task.IsFaulted)
                throw _task.Exception;

            // A completed task returns at once; a cancelled one throws an AggregateException
            // holding a TaskCanceledException.
            _task.Wait();
        }
    }

    /// <summary>
    /// Awaits a task and, when it fails or is cancelled, throws its whole AggregateException instead
    /// of the first inner exception.
    /// </summary>
    public sealed class AggregatedExceptionAwaiter<T> : INotifyCompletion
    {
        private readonly Task<T> _task;
        private readonly bool _continueOnCapturedContext;

        public AggregatedExceptionAwaiter(Task<T> task) : this(task, true)
        {
        }

        private AggregatedExceptionAwaiter(Task<T> task, bool continueOnCapturedContext)
        {
            _task = task ?? throw new ArgumentNullException(nameof(task));
            _continueOnCapturedContext = continueOnCapturedContext;
        }

        public bool IsCompleted => _task.IsCompleted;

        public AggregatedExceptionAwaiter<T> ConfigureAwait(bool continueOnCapturedContext)
        {
            return new AggregatedExceptionAwaiter<T>(_task, continueOnCapturedContext);
        }

        public AggregatedExceptionAwaiter<T> GetAwaiter()
        {
            return this;
        }

        public void OnCompleted(Action continuation)
        {
            _task.ConfigureAwait(_continueOnCapturedContext).GetAwaiter().OnCompleted(continuation);
        }

        public T GetResult()
        {
            if (_task.IsFaulted)
                throw _task.Exception;

            // Reached only when not faulted; for a cancelled task Result throws an
            // AggregateException as well.
            return _task.Result;
        }
    }
}

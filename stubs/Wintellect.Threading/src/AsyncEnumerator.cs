// Stands in for Wintellect's Wintellect.Threading.AsyncProgModel.AsyncEnumerator (PowerThreading is
// not served by the registry). It drives an iterator: each "yield return n" suspends the iterator
// until n operations started with End() as their callback have completed; the iterator then takes
// their results with DequeueAsyncResult. The iterator resumes on the synchronization context that
// was current when it began, or on the thread that completed the last operation when there was
// none.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Wintellect.Threading.AsyncProgModel
{
    public class AsyncEnumerator
    {
        private readonly object _sync = new object();
        private readonly Queue<IAsyncResult> _completed = new Queue<IAsyncResult>();
        private IEnumerator<int> _enumerator;
        private SynchronizationContext _syncContext;
        private ExecuteResult _executeResult;
        private int _awaited;
        private bool _suspended;

        /// <summary>
        /// The callback to give to an operation the iterator starts before it yields.
        /// </summary>
        public AsyncCallback End()
        {
            return OnOperationCompleted;
        }

        /// <summary>
        /// Takes the earliest completed operation that the iterator has not taken yet.
        /// </summary>
        public IAsyncResult DequeueAsyncResult()
        {
            lock (_sync)
            {
                return _completed.Dequeue();
            }
        }

        public IAsyncResult BeginExecute(IEnumerator<int> enumerator, AsyncCallback callback, object state = null)
        {
            if (_enumerator != null)
            {
                throw new InvalidOperationException("The iterator of this AsyncEnumerator has already begun.");
            }

            _enumerator = enumerator ?? throw new ArgumentNullException(nameof(enumerator));
            _syncContext = SynchronizationContext.Current;
            _executeResult = new ExecuteResult(callback, state);
            ResumeIterator();
            return _executeResult;
        }

        /// <summary>
        /// Waits for the iterator to end and throws what it threw.
        /// </summary>
        public void EndExecute(IAsyncResult result)
        {
            if (!ReferenceEquals(result, _executeResult))
            {
                throw new ArgumentException("The result was not returned by this AsyncEnumerator.", nameof(result));
            }

            _executeResult.AsyncWaitHandle.WaitOne();
            if (_executeResult.Exception != null)
            {
                ExceptionDispatchInfo.Capture(_executeResult.Exception).Throw();
            }
        }

        private void OnOperationCompleted(IAsyncResult result)
        {
            bool resume;
            lock (_sync)
            {
                _completed.Enqueue(result);
                resume = _suspended && _completed.Count >= _awaited;
                if (resume)
                {
                    _suspended = false;
                }
            }

            if (!resume)
            {
                return;
            }

            if (_syncContext != null)
            {
                _syncContext.Post(_ => ResumeIterator(), null);
            }
            else
            {
                ResumeIterator();
            }
        }

        private void ResumeIterator()
        {
            while (true)
            {
                bool hasNext;
                try
                {
                    hasNext = _enumerator.MoveNext();
                }
                catch (Exception exception)
                {
                    Finish(exception);
                    return;
                }

                if (!hasNext)
                {
                    Finish(null);
                    return;
                }

                lock (_sync)
                {
                    _awaited = _enumerator.Current;
                    // Operations that completed before the iterator yielded count at once.
                    if (_completed.Count < _awaited)
                    {
                        _suspended = true;
                        return;
                    }
                }
            }
        }

        private void Finish(Exception exception)
        {
            _enumerator.Dispose();
            _executeResult.Complete(exception);
        }

        private sealed class ExecuteResult : IAsyncResult
        {
            private readonly AsyncCallback _callback;
            private readonly ManualResetEvent _completedEvent = new ManualResetEvent(false);
            private volatile bool _isCompleted;

            public ExecuteResult(AsyncCallback callback, object state)
            {
                _callback = callback;
                AsyncState = state;
            }

            public Exception Exception { get; private set; }

            public object AsyncState { get; }

            public WaitHandle AsyncWaitHandle => _completedEvent;

            public bool CompletedSynchronously => false;

            public bool IsCompleted => _isCompleted;

            public void Complete(Exception exception)
            {
                Exception = exception;
                _isCompleted = true;
                _completedEvent.Set();
                _callback?.Invoke(this);
            }
        }
    }

    /// <summary>
    /// An AsyncEnumerator whose iterator sets the result that EndExecute returns.
    /// </summary>
    public class AsyncEnumerator<TResult> : AsyncEnumerator
    {
        public TResult Result { get; set; }

        public new TResult EndExecute(IAsyncResult result)
        {
            base.EndExecute(result);
            return Result;
        }
    }
}

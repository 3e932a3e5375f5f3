/*
 * Splits a reusable one-shot delay into two calls. Begin arms a thread-pool timer and a fresh
 * completion source. End awaits that source until the timer completes it or the token cancels it.
 * Calling End before any Begin throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer
{
    public sealed class TimeInterval : IDisposable
    {
        private TaskCompletionSource<bool> _timerTaskSource;

        private readonly Timer _timer;

        private bool _disposed;

        public TimeInterval()
        {
            _timer = new Timer(_ => _timerTaskSource?.TrySetResult(false));
        }

        public void Begin(int delayMs)
        {
            Interlocked.Exchange(ref _timerTaskSource, new TaskCompletionSource<bool>());
            // A period of -1 disables repeating, so the timer fires once per Begin.
            _timer.Change(delayMs, -1);
        }

        public async Task End(CancellationToken token)
        {
            if (_timerTaskSource == null)
                throw new InvalidOperationException();

            // The registration is removed when the wait ends, so a later cancellation of the token
            // does not touch this source.
            using (token.Register(() => _timerTaskSource.TrySetCanceled()))
            {
                await _timerTaskSource.Task.WithAggregatedExceptions().ConfigureAwait(false);
            }
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            _timer.Dispose();
            _disposed = true;
        }
    }
}

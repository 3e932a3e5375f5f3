using System.Threading.Tasks;

namespace System.Threading
{
    /// <summary>
    /// Timer whose ticks are awaited one by one, defined locally for .NET Framework 4.8. Ticks
    /// follow a fixed period; a tick that passed while nobody waited is returned at once.
    /// </summary>
    internal sealed class PeriodicTimer : IDisposable
    {
        private readonly TimeSpan _period;
        private readonly CancellationTokenSource _disposed = new CancellationTokenSource();
        private DateTime _nextTick;

        public PeriodicTimer(TimeSpan period)
        {
            if (period <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(period));
            }

            _period = period;
            _nextTick = DateTime.UtcNow + period;
        }

        /// <summary>
        /// Waits for the next tick; false once the timer is disposed.
        /// </summary>
        public async ValueTask<bool> WaitForNextTickAsync(CancellationToken cancellationToken = default)
        {
            if (_disposed.IsCancellationRequested)
            {
                return false;
            }

            var delay = _nextTick - DateTime.UtcNow;
            _nextTick = delay > TimeSpan.Zero ? _nextTick + _period : DateTime.UtcNow + _period;

            if (delay > TimeSpan.Zero)
            {
                using (var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _disposed.Token))
                {
                    try
                    {
                        await Task.Delay(delay, linked.Token).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                    {
                        return false;
                    }
                }
            }

            cancellationToken.ThrowIfCancellationRequested();
            return !_disposed.IsCancellationRequested;
        }

        public void Dispose()
        {
            _disposed.Cancel();
        }
    }
}

/*
 * Wraps a System.Threading.Timer as a one-shot timer that can be re-armed: StartNew creates the
 * timer and arms it, Start re-arms it for the stored interval, and Stop disarms it. An enabled
 * flag, read and written with Interlocked, gates each tick, so a callback already queued when Stop
 * runs sees the cleared flag and does nothing. After Dispose, Start and Stop return without
 * effect.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    public class TimerWrapper : ITimer
    {
        private Timer? _timer;
        private TimeSpan _timerInterval;
        private int _isEnabled;
        private bool _isDisposing = false;

        private bool IsEnabled => Interlocked.CompareExchange(ref _isEnabled, 0, 0) == 1;

        public void StartNew(Action? callback, TimeSpan timerInterval)
        {
            if (_timer?.Equals(null) == false)
                _timer.Dispose();

            _timerInterval = timerInterval;
            Interlocked.Exchange(ref _isEnabled, 1);
            // The period is infinite, so the timer fires once per arming, and Start must be called
            // again for another tick.
            _timer = new Timer(_ => OnTick(callback), null, timerInterval, Timeout.InfiniteTimeSpan);
        }

        public void Start()
        {
            if (_isDisposing)
                return;

            if (_timer == null)
                throw new InvalidOperationException("Timer was disposed or never started");

            Interlocked.Exchange(ref _isEnabled, 1);
            _timer.Change(_timerInterval, Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            if (_isDisposing)
                return;

            if (_timer == null)
                throw new InvalidOperationException("Timer was disposed or never started");

            Interlocked.Exchange(ref _isEnabled, 0);
            _timer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }

        private void OnTick(Action? callback)
        {
            if (!IsEnabled)
                return;

            callback?.Invoke();
        }

        public void Dispose()
        {
            if (_timer == null || _isDisposing)
                return;

            _isDisposing = true;
            _timer?.Dispose();
        }
    }
}

/*
 * Polls for a device until a discovery call reports success or the shared cancellation source is
 * cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    public sealed class DeviceNotAnsweredPresenter
    {
        private readonly Func<CancellationToken, Task<bool>> _discoveryDevice;

        private readonly CancellationTokenSource _cancellationTokenSource;

        public DeviceNotAnsweredPresenter(
            Func<CancellationToken, Task<bool>> discoveryDevice,
            CancellationTokenSource cancellationTokenSource)
        {
            _discoveryDevice = discoveryDevice;

            _cancellationTokenSource = cancellationTokenSource;
        }

        /// <summary>
        /// Calls the discovery function with the token and returns when it yields true; otherwise
        /// it waits one second and tries again. Cancellation ends the loop by throwing, either at
        /// the check at the top of the loop or during the delay.
        /// </summary>
        public async Task WaitForDevice()
        {
            var cancellationToken = _cancellationTokenSource.Token;
            
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();
                
                //@formatter:off
                if (await _discoveryDevice(cancellationToken).WithAggregatedExceptions())
                    return;
                
                await Task.Delay(1000, cancellationToken).WithAggregatedExceptions();
                //@formatter:on
            }
        }

        public void Cancel() => _cancellationTokenSource.Cancel();
    }
}

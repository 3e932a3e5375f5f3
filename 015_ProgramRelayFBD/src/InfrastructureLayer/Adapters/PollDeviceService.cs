/*
 * Runs a repeating device connection poll in the background and stops it on request.
 * StartPollingDevices registers a first Poll pass under a fresh cancellation source. Each pass
 * either tests the connection or, in offline mode, disconnects TCP. It reports phases to the main
 * view as progress, then waits a second and registers the next pass with the same source, so the
 * loop runs until that source is cancelled. StopPollingDevices cancels the source and waits for
 * the current pass. A device newly found to need a password triggers a one-time popup with a link
 * that gets both the stop and restart methods.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.DeviceSettings.BoundaryObjects;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Properties;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed class PollDeviceService
    {
        #region Fields

        /// <summary>
        /// Decides whether the device is already known as possibly password protected, and is asked
        /// to record it when it is not.
        /// </summary>
        private readonly IRememberDeviceAsPasswordProtectedService
            _rememberDeviceAsPasswordProtected;

        private readonly DeviceDiscoveryTask _deviceDiscoveryTask;
        private readonly IFormView _mainView;

        #endregion

        #region Constructors

        public PollDeviceService(
            IRememberDeviceAsPasswordProtectedService rememberDeviceAsPasswordProtected,
            DeviceDiscoveryTask deviceDiscoveryTask,
            IFormView mainView)
        {
            _rememberDeviceAsPasswordProtected = rememberDeviceAsPasswordProtected;
            _deviceDiscoveryTask = deviceDiscoveryTask;
            _mainView = mainView;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Cancellation arriving in an AggregateException is swallowed, so a stopped poll ends
        /// quietly; any other inner exception is rethrown by Handle. The callback runs only when
        /// nothing was thrown, and gets the view's connected description at that moment.
        /// </summary>
        public async Task StartPollingDevices(Action<DeviceDescription>? successCallback = null)
        {
            try
            {
                await _deviceDiscoveryTask.RegisterNewDiscoveryTaskWithNewCancellationSource(
                    cancellation =>
                        Poll(_mainView.Device, _mainView as IProgress<Tuple<int, object>>, cancellation))
                    .WithAggregatedExceptions();

                successCallback?.Invoke(_mainView.ConnectedDescription);
            }
            catch (AggregateException exception)
            {
                exception.Flatten()
                    .Handle(item => item is OperationCanceledException);
            }
        }

        /// <summary>
        /// Can be called when no pass is running: a source that is already cancelled is not
        /// cancelled again, and a disposed source throws ObjectDisposedException, which is ignored.
        /// </summary>
        public async Task StopPollingDevices()
        {
            try
            {
                CancellationTokenSource dicoveryCancellation = _deviceDiscoveryTask.DiscoveryCancellation;

                if (!dicoveryCancellation.IsCancellationRequested)
                {
                    dicoveryCancellation.Cancel();
                }

                await WaitForEndDiscoveringDevice().WithAggregatedExceptions();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// One pass of the loop; every pass in a loop shares the same cancellation source. Reading
        /// the token of a disposed source throws ObjectDisposedException, which the outer catch
        /// turns into a silent end of the loop.
        /// </summary>
        private async Task Poll(
            Device device,
            IProgress<Tuple<int, object>> progressHost,
            CancellationTokenSource cancellationTokenSource)
        {
            try
            {
                CancellationToken token = cancellationTokenSource.Token;

                if (token.IsCancellationRequested)
                {
                    return;
                }

                // In offline mode no test is made and the TCP connection is closed on every pass.
                if (!_mainView.Presenter.IsOfflineMode)
                {
                    try
                    {
                        bool istestSuccess = await device.TestConnectionAsync(token).WithAggregatedExceptions();

                        if (token.IsCancellationRequested)
                        {
                            return;
                        }

                        // A passed test reports the device value with a 0.00 figure; a failed one
                        // reports the device error under the checksum-failure phase. In both cases
                        // ConnectingData with empty text follows.
                        progressHost.Report(istestSuccess
                            ? new Tuple<int, object>(
                                (int)ConnectingPhases.TestConnectionSuccess,
                                new object[] { device.Dev.Value, 0.00f })
                            : new Tuple<int, object>(
                                (int)ConnectingPhases.TestConnectionFailedByCheckSum,
                                device.Dev.Error));
                        progressHost.Report(new Tuple<int, object>(
                            (int)ConnectingPhases.ConnectingData,
                            string.Empty));

                        // Reached only after a test that threw nothing, and only for a device not
                        // yet known for the current connected description.
                        if (!_rememberDeviceAsPasswordProtected.IsKnownDeviceMayHavePassword(
                                device,
                                _mainView.ConnectedDescription))
                        {
                            await RememberDeviceAsPasswordProtected(device).WithAggregatedExceptions();
                        }
                    }
                    catch (AggregateException exception)
                    {
                        // Every branch returns true, so no error from the test or the password
                        // check escapes the pass; the message is shown and the loop goes on. For
                        // example, a missing serial port reports the SerialPortNotFound text with
                        // the port name.
                        exception.Flatten()
                            .Handle(item =>
                            {
                                switch (item)
                                {
                                    case OperationCanceledException:
                                        {
                                            return true;
                                        }

                                    case FileNotFoundException _:
                                        {
                                            ShowMessage(string.Format(
                                                Resources.SerialPortNotFound,
                                                device.SerialPort.PortName));
                                            return true;
                                        }

                                    case UnauthorizedAccessException _:
                                        {
                                            ShowMessage(string.Format(
                                                Resources.SerialPortIsBusy,
                                                device.SerialPort.PortName));
                                            return true;
                                        }

                                    default:
                                        {
                                            ShowMessage(item.GetBaseException()
                                                .Message);
                                            return true;
                                        }
                                }
                                // Reports the two phases in the reverse order of a normal pass:
                                // the message under ConnectingData first, then an empty
                                // checksum-failure phase.
                                void ShowMessage(string message)
                                {
                                    progressHost.Report(new Tuple<int, object>(
                                        (int)ConnectingPhases.ConnectingData,
                                        message));
                                    progressHost.Report(new Tuple<int, object>(
                                        (int)ConnectingPhases.TestConnectionFailedByCheckSum,
                                        string.Empty));
                                }
                            });
                    }
                }
                else
                {
                    device.TcpManager.Disconnect();
                }

                // If the source is cancelled during the pause, Task.Delay throws a cancellation
                // exception, so no next pass is registered and this task ends as cancelled.
                await Task.Delay(1000, token);
                // The next pass is started but not awaited, and handed to the holder so that it
                // becomes the task WaitForEndDiscoveringDevice waits for.
                _deviceDiscoveryTask.RegisterNewDiscoveryTask(Poll(
                    device,
                    progressHost,
                    cancellationTokenSource));
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Returns at once when no pass is registered; only cancellation is swallowed.
        /// </summary>
        private async Task WaitForEndDiscoveringDevice()
        {
            Task? discoverTask = _deviceDiscoveryTask.CurrentDiscoveryTask;

            if (discoverTask == null)
            {
                return;
            }

            try
            {
                await discoverTask.WithAggregatedExceptions();
            }
            catch (AggregateException exception)
            {
                exception.Flatten()
                    .Handle(item => item is OperationCanceledException);
            }
        }

        /// <summary>
        /// One password check service instance serves both the Remember call and the popup's
        /// command, and the popup appears only when Remember returns true.
        /// </summary>
        private async Task RememberDeviceAsPasswordProtected(Device device)
        {
            CheckDevicePasswordService service = _mainView.Presenter.CreateCheckDevicePasswordService();

            if (await _rememberDeviceAsPasswordProtected.Remember(
                    _mainView.ConnectedDescription,
                    device,
                    service))
            {
                // The lambda is needed because StartPollingDevices has an optional parameter, so
                // its method group cannot convert to a parameterless delegate.
                _mainView.PopupNotifyService.ShowMessageOnce(new MessageItem(
                    Brand.Current
                        .AppTitle,
                    Resources
                        .DeviceProtectedByPasswordWithUnlockLink,
                    null,
                    new[]
                    {
                        new HyperLinkCommand("password",
                            new SetPasswordCommand(
                                service,
                                device,
                                _mainView.Window,
                                StopPollingDevices,
                                () => StartPollingDevices()))
                    }),
                    JalmenexSystemImages.Information);
            }
        }

        #endregion
    }
}

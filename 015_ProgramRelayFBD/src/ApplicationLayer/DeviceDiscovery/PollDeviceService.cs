/*
 * Polls a device repeatedly: StartPollingDevices registers Poll with a fresh cancellation source.
 * Each Poll pass either disconnects TCP in offline mode or tests the connection and reports the
 * outcome to the main view as progress. It then waits one second and registers the next pass with
 * the same source. StopPollingDevices cancels that source and awaits the current task, all held in
 * the shared DeviceDiscoveryTask.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.DeviceDiscovery
{
    public sealed class PollDeviceService
    {
        private readonly IRememberDeviceAsPasswordProtectedService _rememberDeviceAsPasswordProtected;
        /// <summary>
        /// Holds the current discovery task and its cancellation source; Start, each Poll pass and
        /// Stop all go through it.
        /// </summary>
        private readonly DeviceDiscoveryTask _deviceDiscoveryTask;
        private readonly IFormView _mainView;

        public PollDeviceService(IRememberDeviceAsPasswordProtectedService rememberDeviceAsPasswordProtected, DeviceDiscoveryTask deviceDiscoveryTask, IFormView mainView)
        {
            _rememberDeviceAsPasswordProtected = rememberDeviceAsPasswordProtected;
            _deviceDiscoveryTask = deviceDiscoveryTask;
            _mainView = mainView;
        }

        public async Task StartPollingDevices(Action<DeviceDescription>? successCallback = null)
        {
            try
            {
                await _deviceDiscoveryTask.RegisterNewDiscoveryTaskWithNewCancellationSource(cancellation => Poll(_mainView.Device, _mainView as IProgress<Tuple<int, object>>, cancellation))
                    .WithAggregatedExceptions();

                // Skipped when the await throws, cancellation included.
                successCallback?.Invoke(_mainView.ConnectedDescription);
            }
            catch (AggregateException ex)
            {
                // Handle rethrows a new AggregateException with the items whose predicate returned
                // false, so only cancellation is swallowed here.
                ex.Flatten().Handle(item => item is OperationCanceledException);
            }
        }

        /// <summary>
        /// Cancels only if not already requested, then awaits the current task, so the returned
        /// task ends after the running pass does.
        /// </summary>
        public async Task StopPollingDevices()
        {
            try
            {
                var cancellationTokenSource = _deviceDiscoveryTask.DiscoveryCancellation;

                if (cancellationTokenSource.IsCancellationRequested == false)
                {
                    cancellationTokenSource.Cancel();
                }

                await WaitForEndDiscoveringDevice().WithAggregatedExceptions();
            }
            catch (ObjectDisposedException)
            {
                // CancellationToken и Dispose способны выкинутить. Ну и черт с ним, этот код играет декоративную роль (ускоряет закрытие прогшива)
            }
        }

        /// <summary>
        /// One pass; it does not loop but registers a new call sharing the same source, so a single
        /// Cancel stops the whole chain. Cancellation during the delay throws
        /// TaskCanceledException, which this method does not catch.
        /// </summary>
        private async Task Poll(Device device, IProgress<Tuple<int, object>> progressHost, CancellationTokenSource cancellationTokenSource)
        {
            try
            {
                var token = cancellationTokenSource.Token;

                // A pass started after cancellation does nothing and schedules no successor.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                if (_mainView.Presenter.IsOfflineMode) //не проверяем connected, потому что в offline mode мы не трогаем последовательный порт
                {
                    device.TcpManager.Disconnect(); //закрываем TCP сокет, в оффлайн моде это не нужно
                }
                else
                {
                    try
                    {
                        var connected = await device.TestConnectionAsync(token).WithAggregatedExceptions();

                        // Checked again since cancellation can arrive during the test; returning
                        // here skips the report and ends the chain.
                        if (token.IsCancellationRequested)
                        {
                            return;
                        }

                        // Code 1 carries device.Dev.Value with 0f, code 0 carries
                        // device.Dev.Error, both read after the test.
                        progressHost.Report(connected
                            ? new Tuple<int, object>(1, new object[] { device.Dev.Value, 0f })
                            : new Tuple<int, object>(0, device.Dev.Error!));
                        progressHost.Report(new Tuple<int, object>(5, string.Empty));
                        // Checked on each pass, connected or not; the remember step runs only
                        // while the device is not yet known for the current description.
                        if (_rememberDeviceAsPasswordProtected.IsKnownDeviceMayHavePassword(device, _mainView.ConnectedDescription) == false)
                        {
                            await RememberDeviceAsPasswordProtected(device).WithAggregatedExceptions();
                        }
                    }
                    catch (AggregateException ex)
                    {
                        // Every failure kind produces the same pair: code 5 with the message, then
                        // code 0 with an empty string.
                        void ReportError(string message)
                        {
                            progressHost.Report(new Tuple<int, object>(5, message));
                            progressHost.Report(new Tuple<int, object>(0, string.Empty));
                        }

                        // Every predicate returns true, so nothing is rethrown and the pass still
                        // reaches the delay and schedules the next one.
                        ex.Flatten().Handle(item =>
                        {
                            if (item is OperationCanceledException)
                            {
                                return true;
                            }

                            // Port errors map by type to resource messages naming the port;
                            // anything else reports the innermost exception's message.
                            if (item is FileNotFoundException)
                            {
                                ReportError(string.Format(Properties.Resources.SerialPortNotFound, device.SerialPort!.PortName));
                                return true;
                            }

                            if (item is UnauthorizedAccessException)
                            {
                                ReportError(string.Format(Properties.Resources.SerialPortIsBusy, device.SerialPort!.PortName));
                                return true;
                            }

                            ReportError(item.GetBaseException().Message);
                            return true;
                        });
                    }
                }

                await Task.Delay(1000, token);
                // Not awaited, so this pass finishes while the next runs, and the current task
                // moves to the new pass.
                _deviceDiscoveryTask.RegisterNewDiscoveryTask(Poll(device, progressHost, cancellationTokenSource));
            }
            catch (ObjectDisposedException)
            {
                // CancellationToken и Dispose способны выкинуть. Ну и черт с ним, этот код играет декоративную роль (ускоряет закрытие прогшива)
            }
        }

        private async Task WaitForEndDiscoveringDevice()
        {
            // Null means there is no task to wait for.
            var currentDiscoveryTask = _deviceDiscoveryTask.CurrentDiscoveryTask;
            if (currentDiscoveryTask == null)
            {
                return;
            }

            try
            {
                await currentDiscoveryTask.WithAggregatedExceptions();
            }
            catch (AggregateException ex)
            {
                ex.Flatten().Handle(item => item is OperationCanceledException); //исключение просто гасится. Принимается факт того что discover выкинет aggregate exception даже если он был остановлен еще на этапе снятия соединения с портом
            }
        }

        private async Task RememberDeviceAsPasswordProtected(Device device)
        {
            var checkDevicePasswordService = _mainView.Presenter.CreateCheckDevicePasswordService();

            // On true, shows a notice whose password link gets StopPollingDevices and a restart
            // that calls StartPollingDevices without a callback.
            if (await _rememberDeviceAsPasswordProtected.Remember(_mainView.ConnectedDescription, device, checkDevicePasswordService))
            {
                var doUnlockDevice = new List<(string, ICommand)>() { new("password", new SetPasswordCommand(checkDevicePasswordService, device, _mainView.Window, StopPollingDevices, () => StartPollingDevices())) };
                _mainView.PopupNotifyService.ShowMessageOnce(new(Brand.Current.AppTitle, Properties.Resources.DeviceProtectedByPasswordWithUnlockLink, null, doUnlockDevice), JalmenexSystemImages.Information);
            }
        }
    }
}

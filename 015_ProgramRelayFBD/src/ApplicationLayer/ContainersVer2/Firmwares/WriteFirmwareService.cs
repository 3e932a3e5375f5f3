/*
 * Runs a firmware write inside a modal programming dialog and turns the outcome into a yes/no
 * result plus user-visible messages. Each public write method opens the dialog through the
 * programming-view service. The dialog's callback runs the private static WriteFirmware helper
 * with one of two abstract write routines that subclasses supply, then closes the view with Yes or
 * No. For a live device, a successful write is followed by CheckDeviceFirmware against the
 * firmware's version; the dead-device path skips that step. Subclasses can obtain the device
 * password through GetDevicePassword.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSystemFiles;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.Properties;
using System.Windows.Forms;
using Version = System.Version;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Firmwares
{
    public abstract class WriteFirmwareService : BaseWriteFirmwareService, IWriteFirmwareService
    {
        private readonly IWin32Window _ownerWindow;
        private readonly IShowingMessage _showingMessage;
        private readonly ICheckDevicePasswordService _checkDevicePasswordService;
        /// <summary>
        /// Composite format string for the Yes/No prompt: index 0 receives the device name and
        /// index 1 the version, when one is given.
        /// </summary>
        private readonly string _promptMessage;

        protected WriteFirmwareService(IWin32Window ownerWindow,
                                       IShowingMessage showingMessage,
                                       string promptMessage,
                                       IReadDeviceFirmwareVersionService readDeviceFirmwareVersionService,
                                       ICheckDevicePasswordService checkDevicePasswordService) : base(readDeviceFirmwareVersionService)
        {
            _ownerWindow = ownerWindow;
            _showingMessage = showingMessage;
            _promptMessage = promptMessage;
            _checkDevicePasswordService = checkDevicePasswordService;
        }

        /// <summary>
        /// Returns true only when the dialog closes with Yes, which the callback chooses only after
        /// both the write and the firmware check succeed. Each caught failure is written to
        /// messageStreamOut and closes the dialog with No.
        /// </summary>
        public async Task<bool> WriteFirmware(Firmware firmware,
                                              IMessageStreamOut messageStreamOut,
                                              IShowProgrammingViewService showProgrammingViewService,
                                              string text,
                                              IDevice device,
                                              string deviceName)
        {
            if (showProgrammingViewService == null)
                throw new ArgumentNullException(nameof(showProgrammingViewService));
            // The dialog title is Resources.String248 followed by the firmware version. The lambda
            // closes the view with whatever result WriteFirmwareInDialog returns.
            var firmwareView = showProgrammingViewService.ShowDialog($"{Resources.String248} {firmware.Version.ToVersion()}", 
                                                                      text,
                                                                      async programmingView => programmingView.Close(await WriteFirmwareInDialog(programmingView)), 
                                                                      _ownerWindow);
            return await Task.FromResult(firmwareView == DialogResult.Yes);

            async Task<DialogResult> WriteFirmwareInDialog(IProgrammingView programmingView)
            {
                if(programmingView == null)
                    throw new ArgumentNullException(nameof(programmingView));
                try
                {
                    // A No from the helper means it has already reported the error, so the
                    // firmware check is skipped.
                    if (await WriteFirmware(firmware, programmingView, messageStreamOut, WriteFirmwareAsync) != DialogResult.Yes)
                        return DialogResult.No;
                    // Runs only after a successful write; any exception it throws is handled by
                    // the catch blocks below.
                    await CheckDeviceFirmware(device, deviceName, firmware.Version);
                    return DialogResult.Yes;
                }
                catch (AggregateException exceptions)
                {
                    // Flatten unwraps nested aggregates so that the message of the innermost base
                    // exception is shown.
                    messageStreamOut.WriteMessage(exceptions.Flatten().GetBaseException().Message);
                    return DialogResult.No;
                }
                catch (FirmwareNotWrittenException exception)
                {
                    messageStreamOut.WriteMessage(exception.Message);
                    return DialogResult.No;
                }
                catch (Exception ex) when (ex is DeviceOfflineException or DeviceSystemFileNotFoundException)
                {
                    // Joins the non-empty inner messages with HTML breaks, e.g. messages "A" and
                    // "B" give "<b>failure text</b><br/>A<br/>B". With no messages, only the plain
                    // failure text is written.
                    var exceptionsMessage = string.Join("<br/>", ex.GetInnerExceptions()
                                                                .Select(item => item.Message)
                                                                .Where(item => !string.IsNullOrEmpty(item)));
                    messageStreamOut.WriteMessage(string.IsNullOrEmpty(exceptionsMessage)
                                                      ? string.Format(Resources.FirmwareUpdateFailure, deviceName)
                                                      : $"<b>{string.Format(Resources.FirmwareUpdateFailure, deviceName)}</b>{"<br/>"}{exceptionsMessage}");
                    return DialogResult.No;
                }
                catch (Exception ex)
                {
                    // This is the fallback for any other exception; it writes the full ToString
                    // text rather than just the message.
                    messageStreamOut.WriteMessage(ex.ToString());
                    return DialogResult.No;
                }
            }
        }

        public async Task<bool> WriteFirmwareToDeadDevice(Firmware firmware,
                                                          IMessageStreamOut messageStreamOut,
                                                          IShowProgrammingViewService showProgrammingViewService,
                                                          string text)
        {
            if (showProgrammingViewService == null)
                throw new ArgumentNullException(nameof(showProgrammingViewService));
            // Unlike WriteFirmware there is no firmware check and no catch here, so exceptions
            // that the helper does not catch leave the callback.
            var firmwareView = showProgrammingViewService.ShowDialog($"{Resources.String248} {firmware.Version.ToVersion()}", 
                                                                      text,
                                                                      async programmingView => programmingView.Close(await WriteFirmware(firmware, programmingView, messageStreamOut, WriteFirmwareToDeadDeviceAsync)), 
                                                                      _ownerWindow);
            return await Task.FromResult(firmwareView == DialogResult.Yes);
        }

        public bool ShowPromptMessage(string deviceName,
                                      string? version = null)
        {
            // With version "1.2" the format receives (deviceName, "1.2"); with null or "" only
            // deviceName is passed.
            var message = string.IsNullOrEmpty(version) ? string.Format(_promptMessage, deviceName) : string.Format(_promptMessage, deviceName, version);
            return _showingMessage.ShowMessage(message, MessageBoxButtons.YesNo, JalmenexSystemImages.Information) == DialogResult.Yes;
        }

        /// <summary>
        /// Implementations receive a stream over firmware.Data that the helper disposes once the
        /// returned task finishes.
        /// </summary>
        protected abstract Task WriteFirmwareAsync(IProgrammingView view, Stream firmwareStream);
        protected abstract Task WriteFirmwareToDeadDeviceAsync(IProgrammingView view, Stream firmwareStream);

        private static async Task<DialogResult> WriteFirmware(Firmware firmware, IProgrammingView firmwareView, IMessageStreamOut messageAdapter,
                                                              Func<IProgrammingView, Stream, Task> writeFirmware)
        {
            // The stream wraps the firmware bytes, and the finally block disposes it on every
            // path.
            var firmwareStream = new MemoryStream(firmware.Data);
            try
            {
                await writeFirmware(firmwareView, firmwareStream).WithAggregatedExceptions();
                return DialogResult.Yes;
            }
            catch (AggregateException exceptions)
            {
                // Cancellation gets a fixed message instead of the exception text.
                if (exceptions.Flatten().GetBaseException() is OperationCanceledException)
                {
                    messageAdapter.WriteMessage(Resources.FirmwareLoadingWasCancelled);
                }
                else
                {
                    messageAdapter.WriteMessage(exceptions.Flatten().GetBaseException().Message);
                }
            }
            finally
            {
                firmwareStream.Dispose();
            }
            // Reached only after an AggregateException was reported; other exception types
            // propagate to the caller.
            return DialogResult.No;
        }

        protected Task<string?> GetDevicePassword(IDevice device, IProgrammingView view, CancellationToken token)
        {
            // Delegates to the password service with the view's window as owner, passing the
            // cancellation token through; the result may be null.
            return _checkDevicePasswordService.GetPasswordFromRepositoryIfExistOrFromUser(device, view.Window, token);
        }
    }
}

/*
 * Writes firmware by showing a programming view as a modal dialog and, once the view loads,
 * streaming the firmware bytes through the program-writing service. The load handler closes the
 * dialog with Yes on success, or No after reporting the error to the message stream. The caller
 * gets true only for Yes.
 */
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Properties;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public sealed class ExternalWriteFirmwareService : IWriteFirmwareService
    {
        private readonly IWriteCurrentProgramService _writeCurrentProgramService;
        private readonly IWin32Window _ownerWindow;

        public ExternalWriteFirmwareService(IWriteCurrentProgramService writeCurrentProgramService, IWin32Window ownerWindow)
        {
            _writeCurrentProgramService = writeCurrentProgramService
                ?? throw new ArgumentNullException(nameof(writeCurrentProgramService));
            _ownerWindow = ownerWindow;
        }

        public async Task<bool> WriteFirmwareAsync(
            Firmware firmware,
            IMessageStreamOut messageStreamOut,
            IProgrammingView firmwareView)
        {
            if (firmwareView == null) throw new ArgumentNullException(nameof(firmwareView));

            // The handler is attached before ShowDialog, so writing starts only after the view
            // loads, while ShowDialog blocks until the handler closes it.
            firmwareView.SubscribeToLoadEvent((sender, e) => OnViewLoad(messageStreamOut, firmware, firmwareView));

            // ShowDialog returns synchronously, so the returned task is already completed.
            return await TaskEx.FromResult(firmwareView.ShowDialog(_ownerWindow) == DialogResult.Yes);
        }

        /// <summary>
        /// Being async void, no exception can reach a caller, so every failure is handled here and
        /// turned into a message.
        /// </summary>
        private async void OnViewLoad(IMessageStreamOut messageAdapter,
            Firmware firmware, IProgrammingView firmwareView)
        {
            var result = DialogResult.No;
            using var memoryStream = new MemoryStream(firmware.Data);
            try
            {
                await _writeCurrentProgramService.WriteFirmwareAsync(firmwareView, memoryStream, messageAdapter);
                result = DialogResult.Yes;
            }
            catch (AggregateException ex)
            {
                // Flatten unwraps nested aggregates so a cancellation inside them still gets the
                // cancellation message.
                var generalEx = ex.Flatten();
                if (generalEx.InnerException is OperationCanceledException)
                {
                    messageAdapter.WriteMessage(Resources.FirmwareLoadingWasCancelled);
                }
                else
                {
                    messageAdapter.WriteMessage(generalEx.InnerException.Message);
                }
            }
            catch (OperationCanceledException)
            {
                messageAdapter.WriteMessage(Resources.FirmwareLoadingWasCancelled);
            }
            catch (Exception e)
            {
                messageAdapter.WriteMessage(e.Message);
            }
            finally
            {
                // Closing in finally ends the modal dialog on every path; otherwise ShowDialog
                // would never return.
                firmwareView.Close(result);
            }
        }
    }
}

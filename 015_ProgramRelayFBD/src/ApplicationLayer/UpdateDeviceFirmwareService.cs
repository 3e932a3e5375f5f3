/*
 * Writes firmware from the repository to a device. The public methods are entry points that pick
 * one of two paths. UpdateAsync serves a connected device and can skip the write when the device
 * already runs that firmware. UpdateDeadDeviceAsync writes without a device connection. Both paths
 * load the firmware and ask the user before writing, and when their flag is set they wait for the
 * device to come back and write system files in a programming dialog. The result is false when the
 * user declines or a step fails; a missing firmware faults the task instead.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSystemFiles;
using ProgramRelayFBD.ApplicationLayer.DeviceDiscovery;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer
{
    /// <summary>
    /// Updates the firmware of a device: the one the user asks for, or the one that a program is
    /// about to be written to. Before a program is written, a device that already runs the
    /// firmware of the repository is left as it is. The devices of the second container version
    /// then get the system files of their package.
    /// </summary>
    public sealed class UpdateDeviceFirmwareService
    {
        private readonly IFirmwareRepository _firmwareRepository;
        private readonly IWriteFirmwareService _writeFirmwareService;
        /// <summary>
        /// Used without a null check in the firmware write; the system-file step tolerates null.
        /// </summary>
        private readonly IMessageStreamOut _messageStreamOut;
        /// <summary>
        /// When null, the system-file step is skipped and counts as success.
        /// </summary>
        private readonly IWriteDeviceSystemFilesService _writeDeviceSystemFilesService;
        private readonly IWin32Window _owner;
        /// <summary>
        /// When null, the system files are written without waiting for a reboot.
        /// </summary>
        private readonly IWaitForDeviceService _waitForDeviceService;

        /// <summary>
        /// Only the repository and the write service are checked for null.
        /// </summary>
        public UpdateDeviceFirmwareService(IFirmwareRepository firmwareRepository,
            IWriteFirmwareService writeFirmwareService,
            IMessageStreamOut messageStreamOut,
            IWriteDeviceSystemFilesService writeDeviceSystemFilesService,
            IWin32Window owner,
            IWaitForDeviceService waitForDeviceService)
        {
            _firmwareRepository = firmwareRepository ?? throw new ArgumentNullException(nameof(firmwareRepository));
            _writeFirmwareService = writeFirmwareService ?? throw new ArgumentNullException(nameof(writeFirmwareService));
            _messageStreamOut = messageStreamOut;
            _writeDeviceSystemFilesService = writeDeviceSystemFilesService;
            _owner = owner;
            _waitForDeviceService = waitForDeviceService;
        }

        /// <summary>
        /// Neither compares the running firmware nor writes system files.
        /// </summary>
        public Task<bool> UpdateConnectedDevice(DeviceDescription deviceDescription, IShowProgrammingViewService showProgrammingViewService, IDevice device)
        {
            return UpdateAsync(deviceDescription, showProgrammingViewService, device, false, false);
        }

        /// <summary>
        /// Same as UpdateConnectedDevice, followed by the system files.
        /// </summary>
        public Task<bool> UpdateConnectedCs2Device(DeviceDescription deviceDescription, IShowProgrammingViewService showProgrammingViewService, IDevice device)
        {
            return UpdateAsync(deviceDescription, showProgrammingViewService, device, false, true);
        }

        /// <summary>
        /// Writes without a device connection and without system files.
        /// </summary>
        public Task<bool> UpdateSelectedDevice(DeviceDescription deviceDescription, IShowProgrammingViewService showProgrammingViewService)
        {
            return UpdateDeadDeviceAsync(deviceDescription, showProgrammingViewService, false);
        }

        /// <summary>
        /// A dead-device write followed by the dead-device system-file write.
        /// </summary>
        public Task<bool> UpdateSelectedCs2Device(DeviceDescription deviceDescription, IShowProgrammingViewService showProgrammingViewService, IDevice device)
        {
            return UpdateDeadDeviceAsync(deviceDescription, showProgrammingViewService, true);
        }

        /// <summary>
        /// A module answers through the main device, so its firmware is written the ordinary way.
        /// </summary>
        public Task<bool> UpdateSelectedPrmDevice(DeviceDescription deviceDescription, IShowProgrammingViewService showProgrammingViewService, IDevice device)
        {
            return UpdateAsync(deviceDescription, showProgrammingViewService, device, false, false);
        }

        /// <summary>
        /// Skips the write when the device already runs the repository's firmware; no system files.
        /// </summary>
        public Task<bool> UpdateWhenWriteUserProgram(IDevice device, DeviceDescription deviceDescription, IShowProgrammingViewService showProgrammingViewService)
        {
            return UpdateAsync(deviceDescription, showProgrammingViewService, device, true, false);
        }

        /// <summary>
        /// Skips the write when the device already runs the repository's firmware, and writes
        /// system files after a firmware write.
        /// </summary>
        public Task<bool> UpdateCs2DeviceWhenWriteUserProgram(IDevice device, DeviceDescription deviceDescription, IShowProgrammingViewService showProgrammingViewService)
        {
            return UpdateAsync(deviceDescription, showProgrammingViewService, device, true, true);
        }

        public Task<bool> UpdatePrmDevice(DeviceDescription deviceDescription, IShowProgrammingViewService showProgrammingViewService, IDevice device)
        {
            // The same flags as UpdateWhenWriteUserProgram.
            return UpdateAsync(deviceDescription, showProgrammingViewService, device, true, false);
        }

        /// <summary>
        /// False when the user declines the update or a write fails; the failure is written to the
        /// message stream.
        /// </summary>
        private async Task<bool> UpdateAsync(DeviceDescription deviceDescription, IShowProgrammingViewService showProgrammingViewService, IDevice device, bool skipActualFirmware, bool writeSystemFiles)
        {
            // A missing firmware throws here, so the task faults instead of returning false.
            var firmware = LoadFirmware(deviceDescription);

            // The check runs only with skipActualFirmware. When it says not to write, the result
            // is true, and no prompt is shown.
            if (skipActualFirmware && await _writeFirmwareService.ShouldNotWriteFirmware(firmware.Version, device, deviceDescription.Name))
                return true;

            // Declining the prompt returns false before anything is written.
            if (!_writeFirmwareService.ShowPromptMessage(deviceDescription.Name, firmware.Version.ToString()))
                return false;

            if (!await _writeFirmwareService.WriteFirmware(firmware, _messageStreamOut, showProgrammingViewService, deviceDescription.Name, device, deviceDescription.Name))
                return false;

            // With writeSystemFiles false the result is true at once; otherwise it is the result
            // of the system-file step.
            return !writeSystemFiles || await WriteSystemFiles(deviceDescription, showProgrammingViewService, false);
        }

        private async Task<bool> UpdateDeadDeviceAsync(DeviceDescription deviceDescription, IShowProgrammingViewService showProgrammingViewService, bool writeSystemFiles)
        {
            // No device is known here, so the running firmware is not compared before the prompt.
            var firmware = LoadFirmware(deviceDescription);

            if (!_writeFirmwareService.ShowPromptMessage(deviceDescription.Name, firmware.Version.ToString()))
                return false;

            // A failed dead-device write returns false, and the system files are not written.
            if (!await _writeFirmwareService.WriteFirmwareToDeadDevice(firmware, _messageStreamOut, showProgrammingViewService, deviceDescription.Name))
                return false;

            return !writeSystemFiles || await WriteSystemFiles(deviceDescription, showProgrammingViewService, true);
        }

        private Firmware LoadFirmware(DeviceDescription deviceDescription)
        {
            return _firmwareRepository.LoadByDeviceDescription(deviceDescription)
                ?? throw new InvalidOperationException(string.Format(Resources.FirmwareNotFound, deviceDescription.Name));
        }

        /// <summary>
        /// The system files are written once the device is back after the new firmware started.
        /// </summary>
        private async Task<bool> WriteSystemFiles(DeviceDescription deviceDescription, IShowProgrammingViewService showProgrammingViewService, bool isDeadDevice)
        {
            // This is success when no system-file service is set.
            if (_writeDeviceSystemFilesService == null)
                return true;

            // Any wait result other than Success writes the reconnect message and returns false.
            if (_waitForDeviceService != null && await _waitForDeviceService.WaitAfterReboot() != WaitForDeviceResult.Success)
            {
                _messageStreamOut?.WriteMessage(Resources.DeviceOfflineReconnectAndRepeatOperation);
                return false;
            }

            // The write runs inside the dialog, and the view is closed with the value the write
            // returns. The step counts as success only when the dialog ends with DialogResult.Yes.
            var result = showProgrammingViewService.ShowDialog(deviceDescription.Name, deviceDescription.Name, async view =>
                {
                    var firmwareView = (IFirmwareView)view;
                    view.Close(isDeadDevice
                        ? await _writeDeviceSystemFilesService.WriteToDeadDevice(firmwareView)
                        : await _writeDeviceSystemFilesService.Write(firmwareView));
                },
                _owner);
            return result == DialogResult.Yes;
        }
    }
}

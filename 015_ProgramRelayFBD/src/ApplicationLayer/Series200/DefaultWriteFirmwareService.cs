/*
 * Writes a firmware image to a device by wrapping its bytes in a stream and passing it to the
 * programming controller with a FirmwareDeviceLoader labelled with the firmware version. Both
 * public write methods reduce to the same private call and ignore the view service, text, device
 * and last string arguments, so a live device and a dead device are written the same way. The
 * service also asks the user a yes/no question built from a prompt template.
 */
using System.IO;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.DomainLayer.Interfaces;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.MessageBox;
using System.Windows.Forms;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.ApplicationLayer.Series200
{
    public sealed class DefaultWriteFirmwareService : BaseWriteFirmwareService, IWriteFirmwareService
    {
        private readonly IProgrammingController _programmingController;
        private readonly IProjectSettingsFacade _projectSettingsFacade;
        private readonly IShowingMessage _showingMessage;
        private readonly string _promptMessage;

        public DefaultWriteFirmwareService(IProgrammingController programmingController,
            IProjectSettingsFacade projectSettingsFacade, IShowingMessage showingMessage, string promptMessage,
            IReadDeviceFirmwareVersionService readDeviceFirmwareVersionService) : base(readDeviceFirmwareVersionService)
        {
            _programmingController = programmingController;
            _projectSettingsFacade = projectSettingsFacade;
            _showingMessage = showingMessage;
            _promptMessage = promptMessage;
        }

        public Task<bool> WriteFirmware(Firmware firmware, IMessageStreamOut messageStreamOut, IShowProgrammingViewService showProgrammingViewService, string text, IDevice device, string __)
        {
            return WriteFirmware(firmware,
                messageStreamOut);
        }

        public Task<bool> WriteFirmwareToDeadDevice(Firmware firmware,
            IMessageStreamOut messageStreamOut, IShowProgrammingViewService showProgrammingViewService, string text)
        {
            return WriteFirmware(firmware,
                messageStreamOut);
        }

        public bool ShowPromptMessage(string deviceName, string version = null)
        {
            // Without a version the template receives only the device name as {0}; it must not
            // then refer to {1}, or string.Format throws FormatException.
            var message = string.IsNullOrEmpty(version)
                ? string.Format(_promptMessage, deviceName)
                : string.Format(_promptMessage, deviceName, version);
            // Returns true only when the user answers Yes.
            return _showingMessage.ShowMessage(message, MessageBoxButtons.YesNo, JalmenexSystemImages.Information, null,
                       null) == DialogResult.Yes;
        }

        private async Task<bool> WriteFirmware(Firmware firmware, IMessageStreamOut messageStreamOut)
        {
            // The stream is disposed only after the awaited programming finishes, so the
            // controller can read it for the whole call.
            using var memory = new MemoryStream(firmware.Data);
            return await _programmingController.Programming(memory,
                new FirmwareDeviceLoader(firmware.Version.ToString(), _projectSettingsFacade), messageStreamOut);
        }
    }
}

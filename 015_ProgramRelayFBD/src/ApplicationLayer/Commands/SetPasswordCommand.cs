/*
 * Lets the user set a new password for a device while device search is paused. Execute awaits the
 * pause delegate and then calls the service with the device, a message built from the two
 * wrong-password resources, and the parent window. It then awaits the resume delegate.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.Properties;
using System;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    public sealed class SetPasswordCommand : ICommand
    {
        private readonly CheckDevicePasswordService _service;
        private readonly Device _device;
        private readonly IWin32Window _parent;
        private readonly Func<System.Threading.Tasks.Task> _pauseDeviceSearch;
        private readonly Func<System.Threading.Tasks.Task> _resumeSearch;

        public SetPasswordCommand(
            CheckDevicePasswordService service,
            Device device,
            IWin32Window window,
            Func<System.Threading.Tasks.Task> pauseDeviceSearch,
            Func<System.Threading.Tasks.Task> resumeSearch)
        {
            _service = service ?? throw new ArgumentNullException(nameof(service));
            _device = device ?? throw new ArgumentNullException(nameof(device));
            _parent = window ?? throw new ArgumentNullException(nameof(window));
            _pauseDeviceSearch = pauseDeviceSearch ?? throw new ArgumentNullException(nameof(pauseDeviceSearch));
            _resumeSearch = resumeSearch ?? throw new ArgumentNullException(nameof(resumeSearch));
        }

        /// <summary>
        /// Because the method is async void, the caller gets control back at the first await and
        /// cannot wait for completion.
        /// </summary>
        public async void Execute()
        {
            await _pauseDeviceSearch();

            try
            {
                // The format places the bold text first, then two line breaks, which leave a blank
                // line, and then the plain text.
                _service.CreateNewPassword(_device, string.Format("{0}{1}{1}{2}", Resources.WrongPasswordBold, Environment.NewLine, Resources.WrongPassword), _parent);
            }
            catch (OperationCanceledException)
            {
                // do nothing
            }

            await _resumeSearch();
        }
    }
}

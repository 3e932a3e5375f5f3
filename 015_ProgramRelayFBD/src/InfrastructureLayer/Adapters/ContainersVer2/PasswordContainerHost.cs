/*
 * Adapts the password module to one connected device. Each password task forwards to the check
 * service together with the device fixed at construction, and every message call forwards
 * unchanged to the messenger. Tree-related members are empty, so the module only sees the device
 * description, the messenger and the password operations.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    /// <summary>
    /// Хост модуля пароля прибора: ставит, меняет и сбрасывает пароль подключенного прибора.
    /// </summary>
    internal sealed class PasswordContainerHost : IPasswordConteinerHost
    {
        private readonly DeviceDescription _deviceDescription;
        private readonly Device _device;
        private readonly CheckDevicePasswordService _checkDevicePasswordService;
        private readonly IShowingMessage _messenger;

        /// <summary>
        /// No argument is null-checked here, so a null only shows up at the first call that uses
        /// it.
        /// </summary>
        public PasswordContainerHost(DeviceDescription deviceDescription, Device device, CheckDevicePasswordService checkDevicePasswordService, IShowingMessage messenger)
        {
            _deviceDescription = deviceDescription;
            _device = device;
            _checkDevicePasswordService = checkDevicePasswordService;
            _messenger = messenger;
        }

        /// <summary>
        /// Returns the same description instance that was passed in, on every call.
        /// </summary>
        public DeviceDescription GetDeviceDescription() => _deviceDescription;

        /// <summary>
        /// The default buttons and icon apply only when the caller omits them; both overloads pass
        /// every value through untouched.
        /// </summary>
        public DialogResult ShowMessage(string text, MessageBoxButtons buttons = MessageBoxButtons.OK, Image icon = null) =>
            _messenger.ShowMessage(text, buttons, icon);

        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null,
            IHyperLinkProcessor hyperLinkProcessor = null, string footer = null) =>
            _messenger.ShowMessage(text, buttons, image, owner, hyperLinkProcessor, footer);

        public void ShowNotification(string title, string message, Image image) => _messenger.ShowNotification(title, message, image);

        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner = null) =>
            _messenger.ShowErrorMessageWithDetails(exception, owner);

        /// <summary>
        /// The node offers no context commands; callers get an empty array, never null.
        /// </summary>
        public NCommand[] GetContextCommands(TreeNodeEx ownerNode) => new NCommand[0];

        /// <summary>
        /// The service's task is returned without being awaited, so its exceptions reach whoever
        /// awaits the result.
        /// </summary>
        public Task SetNewPassword(string newPassword) => _checkDevicePasswordService.SetNewPassword(newPassword, _device);

        public Task ResetPassword(string oldPassword) => _checkDevicePasswordService.ResetPassword(oldPassword, _device);

        /// <summary>
        /// The service receives the new password before the old one, the reverse of this method's
        /// parameter order.
        /// </summary>
        public Task ChangePassword(string oldPassword, string newPassword) =>
            _checkDevicePasswordService.ChangePassword(newPassword, oldPassword, _device);

        /// <summary>
        /// Прибор без пароля принимает пустой пароль.
        /// </summary>
        public Task<bool> IsNotPasswordProtected(CancellationToken token) =>
            _checkDevicePasswordService.CheckDevicePassword(string.Empty, _device, token);
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.MessageBox;
using Nevron.UI.WinForm.Controls;

namespace PasswordModule.Tests
{
    /// <summary>
    /// The program's password host over a device that keeps its password in memory; messages and
    /// notifications are recorded instead of shown.
    /// </summary>
    public sealed class DevicePasswordHost : IPasswordConteinerHost
    {
        public DevicePasswordHost(string password)
        {
            Password = password;
        }

        public string Password { get; private set; }

        /// <summary>
        /// Thrown by the next reads of the password state, one each.
        /// </summary>
        public Queue<Exception> ReadFailures { get; } = new Queue<Exception>();

        public int Reads { get; private set; }

        public List<string> Messages { get; } = new List<string>();

        public List<string> Notifications { get; } = new List<string>();

        public Task<bool> IsNotPasswordProtected(CancellationToken token)
        {
            Reads++;
            if (ReadFailures.Count > 0)
                throw ReadFailures.Dequeue();
            return Task.FromResult(string.IsNullOrEmpty(Password));
        }

        public Task SetNewPassword(string newPassword)
        {
            Password = newPassword;
            return Task.CompletedTask;
        }

        public Task ResetPassword(string oldPassword)
        {
            CheckPassword(oldPassword);
            Password = string.Empty;
            return Task.CompletedTask;
        }

        public Task ChangePassword(string oldPassword, string newPassword)
        {
            CheckPassword(oldPassword);
            Password = newPassword;
            return Task.CompletedTask;
        }

        private void CheckPassword(string password)
        {
            if (password != Password)
                throw new CryptographicException();
        }

        public DialogResult ShowMessage(string text, MessageBoxButtons buttons = MessageBoxButtons.OK, Image icon = null)
        {
            Messages.Add(text);
            return DialogResult.OK;
        }

        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner,
            IHyperLinkProcessor hyperLinkProcessor, string footer) => ShowMessage(text, buttons, image);

        public void ShowNotification(string title, string message, Image image) => Notifications.Add(message);

        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner) => Messages.Add(exception.Message);

        public NCommand[] GetContextCommands(TreeNodeEx ownerNode) => Array.Empty<NCommand>();
    }
}

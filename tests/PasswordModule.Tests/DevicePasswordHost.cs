/*
 * Acts as the device side for the password module. The password lives in a property, and reads of
 * the protected state count themselves and can be made to fail from a queue. Change and reset
 * throw CryptographicException when the old password differs. The Messages and Notifications the
 * tests inspect come from RecordingHost.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace PasswordModule.Tests
{
    /// <summary>
    /// The program's password host over a device that keeps its password in memory.
    /// </summary>
    public sealed class DevicePasswordHost : RecordingHost, IPasswordConteinerHost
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

        public Task<bool> IsNotPasswordProtected(CancellationToken token)
        {
            // Counted before a possible failure, so failed reads count too: two queued failures
            // followed by a success give Reads = 3.
            Reads++;
            if (ReadFailures.Count > 0)
                throw ReadFailures.Dequeue();
            // A null or empty password means the device is not protected.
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
            // An ordinal comparison. A mismatch throws before Password is assigned, so the device
            // keeps its old password.
            if (password != Password)
                throw new CryptographicException();
        }

        /// <summary>
        /// Forwards the three-argument call to the inherited four-argument overload, passing null
        /// last.
        /// </summary>
        public DialogResult ShowMessage(string text, MessageBoxButtons buttons = MessageBoxButtons.OK, Image icon = null) =>
            ShowMessage(text, buttons, icon, null);
    }
}

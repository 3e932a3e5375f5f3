/*
 * Implements the module host for tests by adding each message text, exception message and
 * notification message to public lists, so a test can assert on what a plug-in reported instead of
 * showing any window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.MessageBox;
using Nevron.UI.WinForm.Controls;

namespace PasswordModule.Tests
{
    /// <summary>
    /// What every host offers a plug-in; messages and notifications are recorded instead of shown.
    /// </summary>
    public abstract class RecordingHost : IModuleHost
    {
        public List<string> Messages { get; } = new List<string>();

        public List<string> Notifications { get; } = new List<string>();

        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null,
            IHyperLinkProcessor hyperLinkProcessor = null, string footer = null)
        {
            Messages.Add(text);
            // Always answers OK, so code that branches on the user's answer takes its OK path.
            return DialogResult.OK;
        }

        /// <summary>
        /// Only the message is kept; the title and the image are dropped.
        /// </summary>
        public void ShowNotification(string title, string message, Image image) => Notifications.Add(message);

        /// <summary>
        /// Errors go into the same list as plain messages, by their Message only, so a test checks
        /// both in one place.
        /// </summary>
        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner = null) => Messages.Add(exception.Message);

        /// <summary>
        /// Returns an empty array, not null, so callers can enumerate it directly.
        /// </summary>
        public NCommand[] GetContextCommands(TreeNodeEx ownerNode) => Array.Empty<NCommand>();
    }
}

/*
 * Declares three calls: a message box that returns the DialogResult of the pressed button, a
 * titled notification that returns nothing, and exception details shown over an optional owner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Jalmenex.MessageBox;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Shows messages, notifications and error details to the user.
    /// </summary>
    public interface IShowingMessage
    {
        /// <summary>
        /// Only text, buttons and image are required; the rest default to null.
        /// </summary>
        DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window window = null,
            IHyperLinkProcessor hyperLinkProcessor = null, string footer = null);

        void ShowNotification(string title, string message, Image image);

        void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner = null);
    }
}

/*
 * Two message sinks behind the same output interfaces. DefaultErrorStreamOut shows a modal message
 * box owned by a given window, with an exclamation icon for errors and an information icon for
 * notices. It uses the application title from Brand.Current unless a title is passed in.
 * PipeErrorStreamOut shows nothing itself: it converts each text with FromHtml and hands it to a
 * caller-supplied delegate.
 */
using CommandProcessor;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.MessageBox;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.InfrastructureLayer.Details;
using System;
using System.Windows.Forms;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.InfrastructureLayer
{
    /// <summary>
    /// Every method here blocks until the user closes the box, since each one shows a message box
    /// with only an OK button. The _owner passed in keeps the box tied to that window.
    /// </summary>
    internal sealed class DefaultErrorStreamOut : IMessageAdapter, IMessageStreamOut, IEventHandlingErrorLogger,
        IMessageAdapterWithTitle
    {

        private readonly IWin32Window _owner;
        public DefaultErrorStreamOut(IWin32Window owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Reports true because output goes to an interactive, user-facing box.
        /// </summary>
        public bool IsPrompt => true;

        public void WriteMessage(string message)
        {
            MessageBoxEx.Show(message, Brand.Current.AppTitle,
                MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, _owner);
        }

        /// <summary>
        /// Shows the base error together with its details, and an optional extra message, under the
        /// application title.
        /// </summary>
        public void WriteMessage(Exception exception, string message = null)
        {
            MessageBoxEx.ShowBaseErrorWithDetails(exception, Brand.Current.AppTitle, message, _owner,
                JalmenexSystemImages.Exclamation);
        }

        public void WriteInformationMessage(string message)
        {
            MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK,
                JalmenexSystemImages.Information, _owner);
        }

        /// <summary>
        /// Forwards to the exception overload with no message, so logged event-handling errors
        /// appear as the same modal error box.
        /// </summary>
        public void Write(Exception ex)
        {
            WriteMessage(ex);
        }

        public void WriteInformationMessage(string message, string title)
        {
            MessageBoxEx.Show(message, title, MessageBoxButtons.OK, JalmenexSystemImages.Information,
                _owner);
        }

        public void WriteMessage(string message, string title)
        {
            MessageBoxEx.Show(message, title, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation,
                _owner);
        }
    }

    /// <summary>
    /// Suits non-interactive output: the delegate decides where the text ends up.
    /// </summary>
    internal sealed class PipeErrorStreamOut : IMessageAdapter, IMessageStreamOut
    {
        private readonly Action<string> _showMessage;

        public PipeErrorStreamOut(Action<string> showMessage)
        {
            _showMessage = showMessage;
        }

        /// <summary>
        /// Reports false because no prompt is shown to the user.
        /// </summary>
        public bool IsPrompt => false;

        public void WriteMessage(string message)
        {
            _showMessage(message.FromHtml());
        }

        public void WriteMessage(Exception exception, string message)
        {
            // Joins the converted message and the full text of the innermost exception on separate
            // lines. A null message or exception throws here unless FromHtml accepts null.
            _showMessage(message.FromHtml() + Environment.NewLine + exception.GetBaseException().ToString().FromHtml());
        }

        public void WriteInformationMessage(string message)
        {
            _showMessage(message.FromHtml());
        }
    }
}

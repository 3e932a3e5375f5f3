/*
 * Decorator over IShowingMessage that sends every call through IUiThreadInvoker, so message boxes,
 * notifications and detailed error dialogs are run by the invoker whatever thread calls them.
 * Arguments pass through unchanged.
 */
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal sealed class UiThreadShowingMessage : IShowingMessage
    {
        private readonly IShowingMessage _showingMessage;
        private readonly IUiThreadInvoker _uiThreadInvoker;

        public UiThreadShowingMessage(IShowingMessage showingMessage, IUiThreadInvoker uiThreadInvoker)
        {
            _showingMessage = showingMessage ?? throw new ArgumentNullException(nameof(showingMessage));
            _uiThreadInvoker = uiThreadInvoker ?? throw new ArgumentNullException(nameof(uiThreadInvoker));
        }

        public DialogResult ShowMessage(
            string text,
            MessageBoxButtons buttons,
            Image image,
            IWin32Window? owner = null,
            IHyperLinkProcessor? hyperLinkProcessor = null,
            string? footer = null)
        {
            // The dialog result is produced inside the invoked delegate and returned through
            // Invoke to the caller.
            return _uiThreadInvoker.Invoke(() => _showingMessage.ShowMessage(
                    text,
                    buttons,
                    image,
                    owner,
                    hyperLinkProcessor,
                    footer));
        }

        public void ShowNotification(string title, string message, Image image)
        {
            _uiThreadInvoker.Invoke(() => _showingMessage.ShowNotification(title, message, image));
        }

        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window? owner = null)
        {
            _uiThreadInvoker.Invoke(() => _showingMessage.ShowErrorMessageWithDetails(exception, owner));
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace Jalmenex.MessageBox
{
    /// <summary>
    /// Message box that shows an image of the caller's choosing beside the text. The text may
    /// hold the tags &lt;br/&gt;, &lt;b&gt;, &lt;i&gt; and &lt;a href='...'&gt;; a click on a link
    /// goes to the hyperlink processor.
    /// </summary>
    public static class MessageBoxEx
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, Image image)
        {
            return Show(text, caption, buttons, image, owner);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK, Image image = null,
            IWin32Window owner = null, IHyperLinkProcessor hyperLinkProcessor = null, string footer = null)
        {
            using (var form = new MessageBoxForm(text, caption, buttons, image, hyperLinkProcessor, footer, null))
            {
                return owner == null ? form.ShowDialog() : form.ShowDialog(owner);
            }
        }

        /// <summary>
        /// Shows the message, or the message of the innermost exception when there is none, with
        /// the whole exception as details that the user can open.
        /// </summary>
        public static void ShowBaseErrorWithDetails(Exception exception, string caption, string message = null,
            IWin32Window owner = null, Image image = null)
        {
            var baseException = exception;
            while (baseException.InnerException != null)
            {
                baseException = baseException.InnerException;
            }

            using (var form = new MessageBoxForm(message ?? baseException.Message, caption, MessageBoxButtons.OK,
                       image ?? SystemIcons.Error.ToBitmap(), null, null, exception.ToString()))
            {
                if (owner == null)
                    form.ShowDialog();
                else
                    form.ShowDialog(owner);
            }
        }
    }
}

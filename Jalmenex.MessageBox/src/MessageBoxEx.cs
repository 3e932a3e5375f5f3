using System;
using System.Drawing;
using System.Windows.Forms;

namespace Jalmenex.MessageBox
{
    /// <summary>
    /// Message box that shows an image of the caller's choosing beside the text.
    /// </summary>
    public static class MessageBoxEx
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, Image image, IWin32Window owner = null)
        {
            using (var form = new MessageBoxForm(text, caption, buttons, image))
            {
                return owner == null ? form.ShowDialog() : form.ShowDialog(owner);
            }
        }
    }
}

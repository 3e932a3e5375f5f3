using System.Drawing;
using System.Windows.Forms;

namespace Jalmenex.MessageBox
{
    /// <summary>
    /// Dialog of MessageBoxEx: the image on the left, the text beside it and one button for each
    /// answer that the buttons value allows.
    /// </summary>
    internal sealed class MessageBoxForm : Form
    {
        public MessageBoxForm(string text, string caption, MessageBoxButtons buttons, Image image)
        {
            Text = caption ?? string.Empty;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, RowCount = 2, Dock = DockStyle.Fill };
            if (image != null)
            {
                layout.Controls.Add(new PictureBox { Image = image, SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(0, 0, 12, 0) }, 0, 0);
            }

            layout.Controls.Add(new Label { Text = text ?? string.Empty, AutoSize = true, MaximumSize = new Size(380, 0) }, 1, 0);

            var buttonPanel = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, Margin = new Padding(0, 12, 0, 0) };
            var results = GetResults(buttons);
            // Added right to left, so the last answer is added first.
            for (int i = results.Length - 1; i >= 0; i--)
            {
                buttonPanel.Controls.Add(new Button { Text = results[i].ToString(), DialogResult = results[i] });
            }

            layout.Controls.Add(buttonPanel, 0, 1);
            layout.SetColumnSpan(buttonPanel, 2);
            Controls.Add(layout);

            AcceptButton = (IButtonControl)buttonPanel.Controls[buttonPanel.Controls.Count - 1];
            if (System.Array.IndexOf(results, DialogResult.Cancel) >= 0)
            {
                CancelButton = (IButtonControl)buttonPanel.Controls[0];
            }
        }

        private static DialogResult[] GetResults(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel:
                    return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore:
                    return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel:
                    return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo:
                    return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel:
                    return new[] { DialogResult.Retry, DialogResult.Cancel };
                default:
                    return new[] { DialogResult.OK };
            }
        }
    }
}

/*
 * Builds the modal dialog from a caption, marked-up text, image, footer, details and a buttons
 * value. The constructor nests a two-column table for the image, text, footer and details inside a
 * one-column table whose second row holds the buttons. CreateTextLabel turns each piece of markup
 * into a LinkLabel and sends link clicks to the processor. GetResults turns the buttons value into
 * the ordered answers, from which the constructor makes the buttons and picks the Enter and Escape
 * buttons.
 */
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Jalmenex.MessageBox
{
    /// <summary>
    /// Dialog of MessageBoxEx: the image on the left, the text beside it, an optional footer and
    /// details, and one button for each answer that the buttons value allows.
    /// </summary>
    internal sealed class MessageBoxForm : Form
    {
        /// <summary>
        /// Group 1 is the slash of a closing tag, group 2 the name and group 3 the rest up to
        /// '&gt;'. For "&lt;br/&gt;" the slash lands in group 3, so it does not count as closing.
        /// </summary>
        private static readonly Regex _tag = new Regex(@"<(/?)(\w+)([^>]*)>", RegexOptions.Compiled);
        /// <summary>
        /// Takes the value between single or double quotes after href=; the value cannot itself
        /// hold a quote of either kind.
        /// </summary>
        private static readonly Regex _href = new Regex(@"href\s*=\s*['""]([^'""]*)['""]", RegexOptions.Compiled);

        public MessageBoxForm(string text, string caption, MessageBoxButtons buttons, Image image,
            IHyperLinkProcessor hyperLinkProcessor, string footer, string details)
        {
            // A null caption gives an empty title.
            Text = caption ?? string.Empty;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            // AutoSize with GrowAndShrink lets the dialog fit its content, including when the
            // details box is shown or hidden.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            // Column 0 holds the image; column 1 holds the text in row 0, the footer in row 1 and
            // the details link in row 2; row 3 holds the details box.
            var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, RowCount = 4, Dock = DockStyle.Fill };
            if (image != null)
            {
                layout.Controls.Add(new PictureBox { Image = image, SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(0, 0, 12, 0) }, 0, 0);
            }

            // The text label is always added; null text gives an empty label.
            layout.Controls.Add(CreateTextLabel(text, hyperLinkProcessor), 1, 0);
            if (!string.IsNullOrEmpty(footer))
            {
                layout.Controls.Add(CreateTextLabel(footer, hyperLinkProcessor), 1, 1);
            }

            if (!string.IsNullOrEmpty(details))
            {
                // The box is read-only, unwrapped and scrollable, and stays hidden until the link
                // is clicked.
                var detailsBox = new TextBox
                {
                    Text = details, ReadOnly = true, Multiline = true, ScrollBars = ScrollBars.Both,
                    WordWrap = false, Size = new Size(380, 120), Visible = false
                };
                var detailsLink = new LinkLabel { Text = "Подробности", AutoSize = true };
                detailsLink.LinkClicked += (_, _) => detailsBox.Visible = !detailsBox.Visible;
                layout.Controls.Add(detailsLink, 1, 2);
                // Spanning both columns puts the box under the image as well as the text.
                layout.Controls.Add(detailsBox, 0, 3);
                layout.SetColumnSpan(detailsBox, 2);
            }

            var buttonPanel = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, Margin = new Padding(0, 12, 0, 0) };
            var results = GetResults(buttons);
            // Added right to left, so the last answer is added first.
            for (int i = results.Length - 1; i >= 0; i--)
            {
                // The caption is the enum name, such as "Yes". Setting DialogResult makes a click
                // close the modal form with that answer.
                buttonPanel.Controls.Add(new Button { Text = results[i].ToString(), DialogResult = results[i] });
            }

            var outer = new TableLayoutPanel { AutoSize = true, ColumnCount = 1, RowCount = 2, Dock = DockStyle.Fill };
            outer.Controls.Add(layout, 0, 0);
            outer.Controls.Add(buttonPanel, 0, 1);
            Controls.Add(outer);

            // The last control added is the first answer, so Enter presses OK, Yes, Abort or
            // Retry.
            AcceptButton = (IButtonControl)buttonPanel.Controls[buttonPanel.Controls.Count - 1];
            // Escape answers Cancel, or OK where that is the only answer.
            if (System.Array.IndexOf(results, DialogResult.Cancel) >= 0 || results.Length == 1)
            {
                // Controls[0] is the last answer. Every list that holds Cancel ends with it, so
                // this is Cancel there, or OK in the single-answer list.
                CancelButton = (IButtonControl)buttonPanel.Controls[0];
            }
        }

        /// <summary>
        /// Label with the text less its tags; &lt;br/&gt; breaks the line and each &lt;a&gt;
        /// becomes a link whose href goes to the processor.
        /// </summary>
        private static LinkLabel CreateTextLabel(string markup, IHyperLinkProcessor hyperLinkProcessor)
        {
            // A height of 0 lets the label grow downward while the text wraps at 380 pixels.
            var label = new LinkLabel { AutoSize = true, MaximumSize = new Size(380, 0) };
            // This drops the link a new LinkLabel has over its whole text, so only <a> ranges
            // become links.
            label.Links.Clear();
            var text = new StringBuilder();
            int position = 0;
            int linkStart = -1;
            string linkHref = null;
            markup = markup ?? string.Empty;
            foreach (Match tag in _tag.Matches(markup))
            {
                // Text between tags is HTML-decoded before it is added, so "&lt;" shows as "<".
                // Link offsets are counted in this decoded text, so they match the label.
                text.Append(System.Net.WebUtility.HtmlDecode(markup.Substring(position, tag.Index - position)));
                position = tag.Index + tag.Length;
                // Lower-casing lets "<BR>" and "<A>" work. Tags other than br and a only drop out
                // of the text.
                string name = tag.Groups[2].Value.ToLowerInvariant();
                bool closing = tag.Groups[1].Value == "/";
                // "<br>", "<br/>" and "</br>" all break the line.
                if (name == "br")
                {
                    text.AppendLine();
                }
                else if (name == "a" && !closing)
                {
                    // A second opening <a> before a closing one restarts the link here.
                    linkStart = text.Length;
                    var href = _href.Match(tag.Groups[3].Value);
                    // An <a> without href gets an empty string as its link data.
                    linkHref = href.Success ? href.Groups[1].Value : string.Empty;
                }
                else if (name == "a" && linkStart >= 0)
                {
                    // For example, "x<a href='u'>ab</a>" gives a link at 1 with length 2 and data
                    // "u". A closing tag with no open link is ignored, and a link never closed is
                    // not added.
                    label.Links.Add(linkStart, text.Length - linkStart, linkHref);
                    linkStart = -1;
                }
            }

            text.Append(System.Net.WebUtility.HtmlDecode(markup.Substring(position)));
            label.Text = text.ToString();
            // The link data is the href string. Without a processor a click does nothing.
            label.LinkClicked += (_, e) => hyperLinkProcessor?.Handle((string)e.Link.LinkData);
            return label;
        }

        /// <summary>
        /// Answers are ordered left to right; the first becomes the Enter button. Any other value,
        /// OK included, gives OK alone.
        /// </summary>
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

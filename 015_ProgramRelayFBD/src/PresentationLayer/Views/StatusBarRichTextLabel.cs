/*
 * A status bar label with no shadow or fill whose text and tooltip are set together. Multi-line
 * text goes through ToHtml, and an optional hyperlink click callback can be given.
 */
using System;
using System.Drawing;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    public class StatusBarRichTextLabel : NRichTextLabel
    {
        /// <summary>
        /// Text is placed at the top left inside 3-unit margins and is clipped.
        /// </summary>
        public StatusBarRichTextLabel()
        {
            ShadowInfo.Draw = false;
            FillInfo.Draw = false;
            Item.TextAlign = ContentAlignment.TopLeft;
            Item.TextMargins = new NPadding{All = 3};
            Item.ClipText = true;
        }

        /// <summary>
        /// The click arguments are dropped, and the action runs on each hyperlink click.
        /// </summary>
        public StatusBarRichTextLabel(Action hyperLinkClickAction) : this()
        {
            Item.HyperLinkClick += (sender, args) =>
                {
                    hyperLinkClickAction();
                };
        }

        /// <summary>
        /// Only text that contains Environment.NewLine goes through ToHtml. Null and single-line
        /// text are used as given.
        /// </summary>
        public void SetTextAndTooltip(string text)
        {
            var newText = text != null 
                && text.Contains(Environment.NewLine) 
                ? text.ToHtml() : text;

            TooltipInfo.ContentText = newText;
            Item.Text = newText;
        }
    }
}

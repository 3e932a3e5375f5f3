/*
 * Text box that paints a grey hint over itself after each normal paint while it has no focus, no
 * text and a non-empty hint. Every change of the hint or of focus invalidates the control so that
 * the hint appears or goes away.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Text box that shows a grey hint while it is empty and has no focus.
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
        private const int WmPaint = 0x000F;
        private string _watermark;

        public string Watermark
        {
            get => _watermark;
            set
            {
                _watermark = value;
                Invalidate();
            }
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // Drawing after base.WndProc puts the hint on top of what the control painted; other
            // messages, or any condition that hides the hint, return early.
            if (m.Msg != WmPaint || Focused || TextLength > 0 || string.IsNullOrEmpty(_watermark))
                return;

            using (var graphics = CreateGraphics())
            {
                TextRenderer.DrawText(graphics, _watermark, Font, ClientRectangle, SystemColors.GrayText, BackColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }
    }
}

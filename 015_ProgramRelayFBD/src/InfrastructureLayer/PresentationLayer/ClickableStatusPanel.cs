/*
 * Paints a status-panel button by drawing its whole face into an off-screen bitmap and copying
 * that to the screen, so none of the base button look shows. Mouse hover sets a flag and mouse
 * leave clears it, and each repaints at once. While hovered and clickable, the panel gets a
 * translucent highlight fill and border; otherwise it gets a plain border. Text is centred in the
 * area to the right of the image.
 */
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer
{
    public sealed class ClickableStatusPanel : NButton
    {
        private readonly StringFormat _stringFormat = new StringFormat
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center, 
        };

        public bool DisableClickable { get; set; }

        private bool _isHover;

        protected override void OnPaint(PaintEventArgs pevent)
        {
            // The bitmap is sized to the control and drawn at the origin, so one DrawImage call
            // replaces the entire visible face.
            using var bitmap = new Bitmap(this.Width, this.Height);
            Draw(bitmap);
            pevent.Graphics.DrawImage(bitmap, Point.Empty);
        }

        protected override void OnMouseHover(System.EventArgs e)
        {
            base.OnMouseHover(e);
            _isHover = true;
            this.Refresh();
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            _isHover = false;
            this.Refresh();
        }

        private void Draw(Image bitmap)
        {
            using var g = Graphics.FromImage(bitmap);
            using Brush brush = new SolidBrush(Color.Black);
            var drawRect = new Rectangle(0, 0, this.Width, this.Height);
            g.Clear(SystemColors.ButtonFace);

            // The hover fill is drawn only when the panel is clickable, and before the text so the
            // text stays on top.
            if (!DisableClickable && _isHover)
            {
                using var hoverBrush = new SolidBrush(Color.FromArgb(20, SystemColors.Highlight));
                g.FillRectangle(hoverBrush, drawRect);
            }

            // The text rectangle starts after the image width; for example, a 16-pixel image on a
            // 100-pixel control gives x=16 and width 84, and with no image the text uses the full
            // width.
            var imageWidth = Image?.Width ?? 0;
            g.DrawString(Text, this.Font, brush, new Rectangle(imageWidth, 0, this.Width - imageWidth, this.Height), _stringFormat);
            // The image offset is half the control height minus half the image height, used for
            // both x and y; a 16-high image in a 24-high control lands at (4,4).
            if (Image != null)
                g.DrawImage(Image, new PointF(this.Height / 2f - Image.Height / 2f, this.Height / 2f - Image.Height / 2f));

            if (!DisableClickable && _isHover)
            {
                using var pen = new Pen(Color.FromArgb(128, SystemColors.Highlight), 1);
                // Width minus one keeps the right border edge inside the bitmap.
                g.DrawRectangle(pen, new Rectangle(0, 0, drawRect.Width - 1, drawRect.Height));
            }
            else
            {
                using var pen = new Pen(SystemBrushes.ActiveBorder, 1);
                g.DrawRectangle(pen, new Rectangle(0, 0, drawRect.Width - 1, drawRect.Height));
            }
        }
    }
}

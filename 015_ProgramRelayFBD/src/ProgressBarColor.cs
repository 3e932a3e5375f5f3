/*
 * Draws a progress bar whose fill color moves from green through orange to red as it fills. A
 * gradient across the client area is rendered into a bitmap and rebuilt on each resize. Painting
 * reads the gradient pixel at the fill's right edge, fills up to there with that solid color, and
 * then draws the text and an etched border. Setting Value keeps the raw number, clamps a copy for
 * the base properties and derives Percent, which drives painting.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Versioning;
using System.Windows.Forms;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD
{
    [SupportedOSPlatform("windows")]
    public class ProgressBarColor : NProgressBar
    {
        /// <summary>
        /// Border settings reused on every paint; CreateSourceBitmap sets its Bounds to the client
        /// area.
        /// </summary>
        private readonly NProgressBarRenderInfo _infoRender = new NProgressBarRenderInfo
        {
            BorderStyle = BorderStyle3D.Etched,
            BaseBorderColor = SystemColors.ActiveBorder
        };

        /// <summary>
        /// -1 until first set; the getter returns the raw value, not the clamped one.
        /// </summary>
        private int _value = -1;
        private Bitmap _sourceBitmapGradient;

        /// <summary>
        /// Built on first use if no size change has created it yet.
        /// </summary>
        private Bitmap SourceBitmapGradient => _sourceBitmapGradient ?? (_sourceBitmapGradient = CreateSourceBitmap());

        public int Value
        {
            get { return _value; }
            set
            {
                _value = value;
                var properties = Properties;
                // Clamped to 0..Maximum, e.g. with Maximum 50 a value of 80 gives 50.
                properties.Value = Math.Max(0, Math.Min(value, properties.Maximum));
                // Uses the unclamped value and rounds half up: value 37 with Maximum 50 gives 74.0
                // + 0.5 = 74.5, which floors to 74. Out-of-range values can give a Percent below 0
                // or above 100, and DoPaint clamps that.
                Percent = (int)Math.Floor(value * 100.0f / properties.Maximum + 0.5);
            }
        }

        /// <summary>
        /// Заполнено в процентах.
        /// </summary>
        public int Percent { get; private set; }

        /// <summary>
        /// Value 0 also sets Percent to 0, and the text is cleared.
        /// </summary>
        public void Reset()
        {
            Value = 0;
            Properties.Text = string.Empty;
        }

        protected override void DoPaint(PaintEventArgs e)
        {
            // Clamped to 0..Width-1 so GetPixel stays inside the bitmap from 0 to 100 percent; with
            // Width 200 and Percent 37, 74 rounds to 74.
            var widthBar = Math.Max(0, Math.Min(ClientRectangle.Width - 1, (int)Math.Floor(ClientRectangle.Width * 0.01 * Percent + 0.5)));
            // Reads the top row, where the horizontal gradient has the same color as every row
            // below it.
            var color = SourceBitmapGradient.GetPixel(widthBar, 0 );

            var fontBrush = new SolidBrush(Palette.ControlText);
            var fillBrush = new SolidBrush(color);
            try
            {                
                e.Graphics.FillRectangle(fillBrush, 0, 0, widthBar, ClientRectangle.Height);
                e.Graphics.DrawString(Properties.Text, Font, fontBrush, ClientRectangle, Renderer.StringFormat);
                Renderer.DrawBorder(e.Graphics, _infoRender);
            }
            finally
            {
                fontBrush.Dispose();
                fillBrush.Dispose();
            }
        }

        private Bitmap CreateSourceBitmap()
        {
            // Bounds are set before the size fix below, so the border uses the real client area.
            var bounds = ClientRectangle;
            _infoRender.Bounds = bounds;
            // An empty client area, as in a minimized window, still gets a gradient of one pixel.
            bounds.Size = new Size(Math.Max(1, bounds.Width), Math.Max(1, bounds.Height));

            // Solid green up to 40 percent, blending to orange at 80 percent and red at 100
            // percent.
            var dash = new ColorBlend
            {
                Positions = new[] { 0, 0.4f, 0.8f, 1.0f },
                Colors = new[] { Color.Green, Color.Green, Color.Orange, Color.Red }
            };
            // The black endpoint colors are overridden by InterpolationColors; angle 0 makes the
            // gradient run left to right.
            var brush = new LinearGradientBrush(bounds, Color.Black, Color.Black, 0, false)
            {
                InterpolationColors = dash
            };

            // The previous gradient is disposed before a new one replaces it.
            _sourceBitmapGradient?.Dispose();

            _sourceBitmapGradient = new Bitmap(bounds.Width, bounds.Height);
            var graphics = Graphics.FromImage(_sourceBitmapGradient);
            try
            {
                graphics.FillRectangle(brush, bounds);
            }
            finally
            {
                graphics.Dispose();
                brush.Dispose();
            }
          
            return _sourceBitmapGradient;
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);

            // CreateSourceBitmap already assigns the field; rebuilding here keeps the colors
            // matched to the new width.
            _sourceBitmapGradient = CreateSourceBitmap();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _sourceBitmapGradient?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

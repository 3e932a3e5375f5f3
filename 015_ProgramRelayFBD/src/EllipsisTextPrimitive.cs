/*
 * Draws a single line of text that stays inside the primitive's bounds. When the text does not
 * fit, it is cut and ended with an ellipsis rather than wrapped onto more lines.
 */
using System;
using System.Drawing;
using Nevron.Diagram;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Надпись в одну строку, которая не выходит за свои границы: не вместившийся текст
    /// обрезается многоточием.
    /// </summary>
    [Serializable]
    public sealed class EllipsisTextPrimitive : NTextPrimitive
    {
        public EllipsisTextPrimitive()
        {
        }

        public EllipsisTextPrimitive(string text, NRectangleF bounds) : base(text, bounds)
        {
        }

        public override void Paint(NPaintContext context)
        {
            // A hidden primitive or empty text draws nothing.
            if (!Visible || string.IsNullOrEmpty(Text))
                return;
            // Without a composed text style, default style values are used. A missing fill falls
            // back to black.
            var style = ComposeStyle().TextStyle ?? new NTextStyle();
            using (var font = context.CreateFont(style.FontStyle))
            using (var brush = (style.FillStyle ?? new NColorFillStyle(Color.Black)).CreateBrush(Bounds))
            using (var format = style.StringFormatStyle.CreateStringFormat())
            {
                // Ellipsis trimming works only together with NoWrap, which keeps the text to one
                // line.
                format.Trimming = StringTrimming.EllipsisCharacter;
                format.FormatFlags |= StringFormatFlags.NoWrap;
                context.Graphics.DrawString(Text, font, brush, (RectangleF)Bounds, format);
            }
        }
    }
}

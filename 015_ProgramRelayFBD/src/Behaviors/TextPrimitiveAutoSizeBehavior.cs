namespace ProgramRelayFBD.Behaviors
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Nevron.Diagram;
    using Nevron.GraphicsCore;

    /// <summary>
    /// Растягивает надпись по её тексту, но не уже заданного размера. Надпись, выровненная вправо,
    /// растёт вправо от своего левого края, выровненная влево - влево от правого.
    /// </summary>
    [Serializable]
    public sealed class TextPrimitiveAutoSizeBehavior : IRefreshTextPrimitive
    {
        /// <summary>
        /// Миллиметров в пикселе экрана 96 dpi: размеры схемы задаются в миллиметрах.
        /// </summary>
        private const float MillimetersPerPixel = 25.4f / 96f;

        private readonly NSizeF _minimalSize;
        private readonly HorizontalAlignment _alignment;

        public TextPrimitiveAutoSizeBehavior(NSizeF minimalSize, HorizontalAlignment alignment)
        {
            _minimalSize = minimalSize;
            _alignment = alignment;
        }

        public void RefreshTextPrimitive(NTextPrimitive textPrimitive)
        {
            var width = Math.Max(_minimalSize.Width, MeasureWidth(textPrimitive.Text));
            var bounds = textPrimitive.Bounds;
            var left = _alignment == HorizontalAlignment.Left ? bounds.Right - width : bounds.X;
            textPrimitive.Bounds = new NRectangleF(left, bounds.Y, width, Math.Max(_minimalSize.Height, bounds.Height));
        }

        private static float MeasureWidth(string text)
        {
            if (string.IsNullOrEmpty(text))
                return 0;
            using var font = new Font(ElementBlock.FontName, ElementBlock.FontSize);
            return TextRenderer.MeasureText(text, font).Width * MillimetersPerPixel;
        }
    }
}

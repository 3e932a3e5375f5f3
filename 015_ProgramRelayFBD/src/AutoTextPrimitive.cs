/*
 * A blue, right-aligned text label that resizes its bounds to fit whenever its text is set,
 * keeping its right edge fixed and snapping its size to a 2.5-unit grid.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Nevron;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD
{
    [Serializable]
    public sealed class AutoTextPrimitive : NTextPrimitive
    {
        public AutoTextPrimitive()
        {
        }

        public AutoTextPrimitive(string text, NRectangleF rect) : base(text, rect)
        {
            Style = new NStyle { TextStyle = new NTextStyle(new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize), Color.Blue) { StringFormatStyle = { HorzAlign = HorzAlign.Right, VertAlign = VertAlign.Top } } };
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                // The label sits two levels below its owning shape; if that grandparent is not a
                // shape, InvalidOperationException is thrown after the text is already stored.
                var parent = ParentNode.ParentNode as NShape ?? throw new InvalidOperationException();
                var drawing = parent.Drawing;
                // A shape not yet placed in a drawing keeps the new text but skips resizing.
                if (drawing is null) return;
                // Each view recomputes and overwrites Bounds, so the last view's scale decides the
                // final size.
                foreach (NDrawingView drawingView in drawing.Views)
                {
                    using var font = new Font(ElementBlock.FontName, ElementBlock.FontSize);

                    var sceneSizeText = TextRenderer.MeasureText(value, font);
                    var textSizeDevice = drawingView.SceneToDevice.InvertRect(new NRectangleF(0, 0, sceneSizeText.Width, sceneSizeText.Height));
                    textSizeDevice.Width *= drawingView.ScaleX;
                    textSizeDevice.Height *= drawingView.ScaleY;

                    // Size rounds up to whole 2.5-unit cells, e.g. width 6.1 gives 3 cells, 7.5
                    // units.
                    var intWidthInGrids = (float) Math.Ceiling(textSizeDevice.Width / 2.5f);
                    var intHeightInGrids = (float) Math.Ceiling(textSizeDevice.Height / 2.5f);
                    var intWidth = intWidthInGrids * 2.5f;
                    var intHeight = intHeightInGrids * 2.5f;
                    var b = Bounds;
                    // Width grows so the left edge lies a multiple of 5 from the parent's right
                    // edge: right 100, label right 90, width 7.5 gives 17.5 % 5 = 2.5, so width
                    // becomes 10.
                    var grid = (parent.Bounds.Right - b.Right + intWidth) % 5f;
                    if (grid > 0.01)
                    {
                        intWidth += 5f - grid;
                    }

                    Bounds = new NRectangleF(b.Right - intWidth, b.Y, intWidth, intHeight);

                }
            }
        }
    }
}

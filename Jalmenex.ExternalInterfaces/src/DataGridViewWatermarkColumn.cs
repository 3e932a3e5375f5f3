/*
 * Draws a hint text over empty cells of a grid column, after the normal cell painting and in grey.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Text column whose empty cells show a grey hint in the given font.
    /// </summary>
    public class DataGridViewWatermarkColumn : DataGridViewTextBoxColumn
    {
        public DataGridViewWatermarkColumn(Font font)
        {
            // Cells added to this column are cloned from this template, so each of them paints the
            // hint.
            CellTemplate = new DataGridViewWatermarkCell();
            WatermarkFont = font;
        }

        public string WatermarkText { get; set; }

        public Font WatermarkFont { get; }

        private sealed class DataGridViewWatermarkCell : DataGridViewTextBoxCell
        {
            protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
                DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
                DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
                DataGridViewPaintParts paintParts)
            {
                // The normal cell is painted first, so the hint lands on top of the cell's
                // background.
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText,
                    cellStyle, advancedBorderStyle, paintParts);

                // The hint is drawn only when the cell belongs to a watermark column, its
                // formatted text is empty, and the column has hint text.
                if (!(OwningColumn is DataGridViewWatermarkColumn column) || !string.IsNullOrEmpty(formattedValue as string)
                    || string.IsNullOrEmpty(column.WatermarkText))
                {
                    return;
                }

                // The text area is narrowed by the cell padding. For example, left padding 2 and
                // right padding 3 on a 100-pixel-wide cell give an area that starts 2 pixels in
                // and is 95 pixels wide.
                var textBounds = new Rectangle(cellBounds.X + cellStyle.Padding.Left, cellBounds.Y,
                    cellBounds.Width - cellStyle.Padding.Horizontal, cellBounds.Height);
                // When no watermark font was given, the cell style's font is used. Text that does
                // not fit is cut with an ellipsis.
                TextRenderer.DrawText(graphics, column.WatermarkText, column.WatermarkFont ?? cellStyle.Font, textBounds,
                    SystemColors.GrayText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            }
        }
    }
}

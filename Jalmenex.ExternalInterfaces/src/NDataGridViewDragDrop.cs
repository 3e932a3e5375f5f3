using System;
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Grid whose rows can be dragged out of it. A row pressed with the left button and dragged
    /// further than the system drag size starts a copy drag of the data GetDragDropDataFunc gives
    /// for it; without that function, or when it gives null, nothing is dragged. Rows are not
    /// dragged while a cell is being edited, nor the new row.
    /// </summary>
    public class NDataGridViewDragDrop : NDataGridView
    {
        private DataGridViewRow _pressedRow;

        private Rectangle _dragStartBox = Rectangle.Empty;

        public Func<DataGridViewRow, object> GetDragDropDataFunc { get; set; }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            _pressedRow = null;
            if (e.Button != MouseButtons.Left || GetDragDropDataFunc == null)
            {
                return;
            }

            var hit = HitTest(e.X, e.Y);
            if (hit.RowIndex < 0
                || (hit.Type != DataGridViewHitTestType.Cell && hit.Type != DataGridViewHitTestType.RowHeader))
            {
                return;
            }

            var row = Rows[hit.RowIndex];
            if (row.IsNewRow)
            {
                return;
            }

            _pressedRow = row;
            var dragSize = SystemInformation.DragSize;
            _dragStartBox = new Rectangle(
                new Point(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2), dragSize);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (_pressedRow == null
                || (e.Button & MouseButtons.Left) != MouseButtons.Left
                || _dragStartBox.Contains(e.Location))
            {
                return;
            }

            // One press starts one drag at most.
            var row = _pressedRow;
            _pressedRow = null;
            if (IsCurrentCellInEditMode || row.DataGridView != this)
            {
                return;
            }

            var data = GetDragDropDataFunc?.Invoke(row);
            if (data != null)
            {
                DoDragDrop(data, DragDropEffects.Copy);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _pressedRow = null;
            base.OnMouseUp(e);
        }
    }
}

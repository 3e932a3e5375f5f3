/*
 * Header cell that draws a tri-state check box centred in a DataGridView column header and flips
 * it on click. CheckState holds true, false or null, painted as checked, unchecked and mixed.
 * Setting it from code repaints only this cell and raises no event. A click toggles the value,
 * raises SelectionHeaderChanged and repaints the whole column.
 */
using Jalmenex.ExternalInterfaces;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ProgramRelayFBD.ApplicationLayer
{
    public class CustomDataGridViewCheckBoxColumnHeaderCell : DataGridViewColumnHeaderCell, ISelectionHeaderView
    {
        private bool? _checkState;

        public bool? CheckState
        {
            get => _checkState;
            set
            {
                _checkState = value;
                DataGridView?.InvalidateCell(this);
            }
        }

        public event EventHandler? SelectionHeaderChanged;

        public CustomDataGridViewCheckBoxColumnHeaderCell()
        {
            _checkState = false;
        }

        protected override void OnClick(DataGridViewCellEventArgs e)
        {
            // Ending the edit first commits any pending cell edit before listeners react to the
            // header change.
            DataGridView.EndEdit();
            // GetValueOrDefault maps the mixed state null to false, so clicking a mixed header
            // always gives checked.
            var check = !_checkState.GetValueOrDefault();
            _checkState = check;
            SelectionHeaderChanged?.Invoke(this, EventArgs.Empty);
            DataGridView.InvalidateColumn(ColumnIndex);
        }

        protected override void OnDoubleClick(DataGridViewCellEventArgs e)
        {
            OnClick(e);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates dataGridViewElementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue, errorText,
                cellStyle,
                advancedBorderStyle, paintParts);

            // Example: in a 40 by 20 cell at the origin the box is drawn at (13, 3), since (40 -
            // 13) / 2 = 13 and (20 - 13) / 2 = 3.
            var pointX = cellBounds.X + ((cellBounds.Width - 13) / 2); // 13 это размер checkbox'а
            var pointY = cellBounds.Y + ((cellBounds.Height - 13) / 2);

            CheckBoxRenderer.DrawCheckBox(graphics, new Point(pointX, pointY),
                _checkState == true ? CheckBoxState.CheckedNormal : _checkState == false ? CheckBoxState.UncheckedNormal : CheckBoxState.MixedNormal);
        }
    }
}

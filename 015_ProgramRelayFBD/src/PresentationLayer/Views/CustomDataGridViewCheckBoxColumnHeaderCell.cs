/*
 * Column header cell that draws a centred three-state check box and toggles it on click, raising
 * SelectionHeaderChanged so listeners can update the rows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    public class CustomDataGridViewCheckBoxColumnHeaderCell : DataGridViewColumnHeaderCell, ISelectionHeaderView
    {
        private bool? _checkState;

        public bool? CheckState
        {
            get { return _checkState; }
            set
            {
                _checkState = value;
                // Setting the property repaints only this header and does not raise
                // SelectionHeaderChanged.
                DataGridView?.InvalidateCell(this);
            }
        }

        public event EventHandler SelectionHeaderChanged;

        public CustomDataGridViewCheckBoxColumnHeaderCell()
        {
            _checkState = false;
        }

        protected override void OnClick(DataGridViewCellEventArgs e)
        {
            // Commits any pending cell edit before the state flips, so handlers see committed
            // values.
            DataGridView.EndEdit();

            // A mixed (null) state counts as unchecked, so a click turns null or false into true
            // and true into false. The whole column is invalidated after the handlers run, so rows
            // they changed are repainted too.
            var newState = !_checkState.GetValueOrDefault();
            _checkState = newState;
            SelectionHeaderChanged?.Invoke(this, EventArgs.Empty);
            DataGridView.InvalidateColumn(ColumnIndex);
        }

        protected override void OnDoubleClick(DataGridViewCellEventArgs e)
        {
            OnClick(e);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates dataGridViewElementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            var checkBoxSize = 13;
            // The 13-pixel box is centred: in a 30 by 22 cell at the origin it lands at (8, 4). A
            // null state draws the mixed glyph.
            var checkBoxX = cellBounds.X + (cellBounds.Width - checkBoxSize) / 2;
            var checkBoxY = cellBounds.Y + (cellBounds.Height - checkBoxSize) / 2;
            CheckBoxRenderer.DrawCheckBox(graphics, new Point(checkBoxX, checkBoxY), _checkState == true ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal : _checkState == false ? System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal : System.Windows.Forms.VisualStyles.CheckBoxState.MixedNormal);
        }
    }
}

/*
 * Image cell for a nullable bool status: null shows the column's animated loading image, true
 * shows an OK icon, and false shows nothing. A cell that paints a null value registers itself
 * under its row index in the column's shared dictionary, which the column's timer uses to repaint
 * animating rows. Painting a non-null value removes that row again. The cell only works inside a
 * DataGridViewGifColumn, because both the dictionary and the loading image are read lazily from
 * that column.
 */
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer
{
    public class DataGridViewGifCell : DataGridViewImageCell
    {
        private static readonly Image _okImage = Resources.OK_16;
        private readonly Lazy<Image> _loadingGif;
        private readonly Lazy<Dictionary<int, DataGridViewGifCell>> _animatedCells;

        /// <summary>
        /// Row index under which this cell last registered itself, or -1 while it has not
        /// registered.
        /// </summary>
        private int _key;

        public override Type ValueType
        {
            get => typeof(bool?);
            set
            {
                if (value != typeof(bool?))
                {
                    throw new FormatException();
                }
            }
        }

        public DataGridViewGifCell()
        {
            _key = -1;
            // The lookups are lazy because a newly built cell has no grid or column yet. The first
            // access resolves and caches the column's objects, and a cell outside a gif column
            // throws InvalidOperationException.
            _animatedCells = new Lazy<Dictionary<int, DataGridViewGifCell>>(() =>
                (DataGridView?.Columns[ColumnIndex] as DataGridViewGifColumn)?.AnimatedCells
                ?? throw new InvalidOperationException());
            _loadingGif = new Lazy<Image>(() =>
                (DataGridView?.Columns[ColumnIndex] as DataGridViewGifColumn)?.LoadingGif
                ?? throw new InvalidOperationException());
        }

        private Image GetImage(object value)
        {
            if (value is null)
            {
                return _loadingGif.Value;
            }

            if (value is true)
            {
                return _okImage;
            }

            return null;
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            return GetImage(value);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates elementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (value is null)
            {
                // Before registering under the current row, the old key is dropped if that row no
                // longer exists or its value is no longer null. For example, a key of 5 whose row
                // now holds true is removed, so that row stops being repainted.
                if (_key != -1 && _animatedCells.Value.ContainsKey(_key)
                    && (_key >= DataGridView.Rows.Count || DataGridView.Rows[_key].Cells[ColumnIndex].Value != null))
                {
                    _animatedCells.Value.Remove(_key);
                }
                _key = rowIndex;
                // Assigning by index overwrites rather than adds, so repeated paints of the same
                // row keep a single entry.
                _animatedCells.Value[_key] = this;
            }
            else if (_animatedCells.Value.ContainsKey(rowIndex))
            {
                _animatedCells.Value.Remove(rowIndex);
            }
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue,
                errorText, cellStyle, advancedBorderStyle, paintParts);
        }

        public override object Clone()
        {
            var gifCell = (DataGridViewGifCell)base.Clone();
            // The clone starts unregistered, so its first paint does not remove a row key recorded
            // by the cell it was copied from.
            gifCell._key = -1;
            return gifCell;
        }
    }
}

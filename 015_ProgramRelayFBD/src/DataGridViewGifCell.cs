/*
 * Image cell whose value is a bool?: null shows the owning column's loading GIF, true shows the OK
 * icon, and false shows no image. While a row's value is null, Paint registers the cell by row
 * index in the AnimatedCells dictionary shared through its DataGridViewGifColumn, and removes it
 * once the value is set. The column lookups are lazy and throw InvalidOperationException if the
 * cell is not in a DataGridViewGifColumn.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.PresentationLayer.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    public class DataGridViewGifCell : DataGridViewImageCell
    {
        #region Fields

        /// <summary>
        /// Row index this cell last registered under in the shared dictionary, or -1 when it has
        /// not registered.
        /// </summary>
        private int _key;
        private readonly Lazy<Dictionary<int, DataGridViewGifCell>> _animatedCells;
        private readonly Lazy<Image> _loadingGif;

        private static readonly Image _okImage = Resources.OK_16;
        #endregion

        /// <summary>
        /// The value type is fixed to bool?, and the setter rejects any other type with a
        /// FormatException.
        /// </summary>
        public override Type ValueType
        {
            get
            {
                return typeof(bool?);
            }
            set
            {
                if (value != typeof(bool?))
                    throw new FormatException();
            }
        }

        #region Constructors

        public DataGridViewGifCell()
        {
            _key = -1;
            // Lookups are deferred because DataGridView and ColumnIndex are not yet known while
            // the cell is being constructed; they resolve on first use, after the cell has been
            // placed in a grid.
            _animatedCells = new Lazy<Dictionary<int, DataGridViewGifCell>>(() =>
            {
                var column = DataGridView?.Columns[ColumnIndex] as DataGridViewGifColumn;
                var animatedCells = column?.AnimatedCells;
                if (animatedCells == null)
                    throw new InvalidOperationException();
                return animatedCells;
            });
            _loadingGif = new Lazy<Image>(() =>
            {
                var column = DataGridView?.Columns[ColumnIndex] as DataGridViewGifColumn;
                var image = column?.LoadingGif;
                if (image == null)
                    throw new InvalidOperationException();
                return image;
            });
        }

        #endregion

        #region Overrides

        /// <summary>
        /// For example, null gives the loading GIF, true gives the OK icon, and false gives null,
        /// so no image is drawn.
        /// </summary>
        private Image GetImage(object value)
        {
            if (value == null)
                return _loadingGif.Value;
            if (((bool?)value) == true)
                return _okImage;
            return null;
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter,
            TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            return GetImage(value);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle,
            DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (value == null)
            {
                // Example: the cell first painted row 3 with a null value, so _key is 3, and is
                // now painting a null value for row 5. If row 3 has since received a value, key 3
                // is dropped; then row 5 is registered.
                if (_key != -1 && _animatedCells.Value.ContainsKey(_key) && DataGridView.Rows[_key].Cells[ColumnIndex].Value != null)
                {
                    _animatedCells.Value.Remove(_key);
                }
                _key = rowIndex;
                _animatedCells.Value[_key] = this;
            }
            else if (_animatedCells.Value.ContainsKey(rowIndex))
            {
                _animatedCells.Value.Remove(rowIndex);
            }
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState,
                value, formattedValue, errorText, cellStyle,
                advancedBorderStyle, paintParts);
        }

        /// <summary>
        /// The copy starts unregistered, so it does not carry the source cell's row key.
        /// </summary>
        public override object Clone()
        {
            var result = (DataGridViewGifCell)base.Clone();
            result._key = -1;
            return result;
        }
        #endregion

    }
}

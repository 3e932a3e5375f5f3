/*
 * Keeps a spare empty row at the bottom of a data-bound grid and turns cell edits into add and
 * remove notifications. The constructor hooks the grid's begin-edit, end-edit, row-deleting and
 * data-source events, and only cells accepted by the filter count. A value captured at begin-edit
 * is compared with the value at end-edit. A filtered cell going from the null value to a value
 * raises ItemAdding; the reverse raises ItemRemoving and, unless a handler cancels, removes the
 * row. Optimize asks the caller's callback for a new row whenever no filtered cell in the grid is
 * empty, and disposing, directly or through the owner, unhooks the grid handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.General;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.Behaviors
{
    /// <summary>
    /// Allows to add/remove rows when user edits any cell in the last row. Provides events of new row adding/deleting.
    /// If a cell in the last row became empty - this row would be deleted.
    /// </summary>
    internal sealed class AddNewRowBehavior : IDisposable
    {
        #region Fields

        private readonly NDataGridView _dataGrid;
        private readonly Action _addEmptyRow;
        private readonly Func<DataGridViewCell, bool> _filterCells;
        private bool _isSelectedModeOnly;
        /// <summary>
        /// The value that marks a cell as empty; it starts as null, and every emptiness check
        /// compares against it with object.Equals.
        /// </summary>
        private object _nullCellValue;
        private bool _disposed;

        #endregion

        #region Events

        public event EventHandler Disposed;
        public event Action<object, IVariableDescriptorViewModel> ItemAdding;
        public event EventHandler<ActionEventArgs<IVariableDescriptorViewModel>> ItemRemoving;

        #endregion

        #region Propeties

        public object NullCellValue
        {
            get { return _nullCellValue; }
            set { _nullCellValue = value; }
        }

        /// <summary>
        /// In select-only mode the cells are not edited and the rows are not deleted.
        /// </summary>
        public bool IsSelectedModeOnly
        {
            get { return _isSelectedModeOnly; }
            set { _isSelectedModeOnly = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// dataGrid is not null-checked here, but the handlers subscribed below need it. The
        /// behavior is disposed together with its owner.
        /// </summary>
        public AddNewRowBehavior(Control owner, NDataGridView dataGrid, Func<DataGridViewCell, bool> filterCells, Action addEmptyRow)
        {
            if (addEmptyRow == null)
                throw new ArgumentNullException("addEmptyRow");
            if (filterCells == null)
                throw new ArgumentNullException("filterCells");

            _dataGrid = dataGrid;
            _addEmptyRow = addEmptyRow;
            _filterCells = filterCells;

            Optimize();

            // Shared by both handlers below: begin-edit stores the cell's value here and end-edit
            // compares against it, so it assumes one edit at a time.
            object oldValue = null;

            DataGridViewCellCancelEventHandler cancelEventHandler = (sender, args) =>
            {
                oldValue = BeginEdit(args);
            };
            dataGrid.CellBeginEdit += cancelEventHandler;

            DataGridViewCellEventHandler cellEventHandler = (sender, args) =>
            {
                EndEdit(args, oldValue);
            };
            dataGrid.CellEndEdit += cellEventHandler;
            dataGrid.UserDeletingRow += OnDataGridUserDeletingRow;
            dataGrid.DataSourceChanged += OnDataGridDataSourceChanged;
            // Ties this behavior's lifetime to the owner control, so the grid handlers are removed
            // when the owner is disposed.
            owner.Disposed += (a, b) => Dispose();

            // Unsubscribes the same delegate instances added above; new lambdas would not match
            // and would leave the handlers attached.
            Disposed += (a, b) =>
            {
                dataGrid.CellBeginEdit -= cancelEventHandler;
                dataGrid.CellEndEdit -= cellEventHandler;
                dataGrid.UserDeletingRow -= OnDataGridUserDeletingRow;
                dataGrid.DataSourceChanged -= OnDataGridDataSourceChanged;
            };
        }

        #endregion

        #region Methods

        void OnDataGridDataSourceChanged(object sender, EventArgs eventArgs)
        {
            Optimize();
        }

        object BeginEdit(DataGridViewCellCancelEventArgs args)
        {
            if (_isSelectedModeOnly)
            {
                args.Cancel = true;
                return null;
            }
            return _dataGrid.Rows[args.RowIndex].Cells[args.ColumnIndex].Value;
        }

        void EndEdit(DataGridViewCellEventArgs args, object oldValue)
        {
            // Edits to cells outside the filter are ignored entirely, including the Optimize call.
            if (!_filterCells.Invoke(_dataGrid.Rows[args.RowIndex].Cells[args.ColumnIndex]))
                return;

            var row = _dataGrid.Rows[args.RowIndex];
            var newValue = row.Cells[args.ColumnIndex].Value;

            // Example with NullCellValue null: old null and new "X" raises ItemAdding; old "X" and
            // new null raises ItemRemoving; "X" to "Y" or null to null only re-runs Optimize.
            if (object.Equals(oldValue, _nullCellValue) && !object.Equals(newValue, _nullCellValue))
            {
                FireItemAdding(row.DataBoundItem as IVariableDescriptorViewModel);
            }
            else if (!object.Equals(oldValue, _nullCellValue) && object.Equals(newValue, _nullCellValue))
            {
                if (FireItemRemoving(row.DataBoundItem as IVariableDescriptorViewModel) == false)
                {
                    // A cancelled removal puts the previous value back, so the row keeps a filled
                    // cell.
                    row.Cells[args.ColumnIndex].Value = oldValue;
                    return;
                }

                // The removal is posted to run after the end-edit event returns rather than during
                // it; by then the row may already be detached, hence the DataGridView check.
                _dataGrid.BeginInvoke(new MethodInvoker(() =>
                {
                    if (row.DataGridView != null)
                        _dataGrid.Rows.Remove(row);
                    Optimize();
                }));
                return;
            }

            Optimize();
        }

        void OnDataGridUserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            if (_isSelectedModeOnly)
            {
                e.Cancel = true;
                return;
            }

            var row = e.Row;

            var variable = row.DataBoundItem as IVariableDescriptorViewModel;
            if (variable != null)
            {
                // A row bound to a descriptor is kept if any filtered cell still holds the null
                // value, as in the spare empty row, or if an ItemRemoving handler cancels; rows
                // bound to other items are deleted without either check.
                if (GetEmptyCells(new[] { row }).Any(item => object.Equals(item.Value, _nullCellValue)) || FireItemRemoving(variable) == false)
                {
                    e.Cancel = true;
                }
            }
        }

        IEnumerable<DataGridViewCell> GetEmptyCells(IEnumerable<DataGridViewRow> rows)
        {
            // Flattens all cells of the given rows and keeps only the filtered ones equal to
            // NullCellValue.
            return rows
                .SelectMany(item => item.Cells.Cast<DataGridViewCell>())
                .Where(item => _filterCells.Invoke(item) && object.Equals(item.Value, _nullCellValue));
        }

        /// <summary>
        /// The rows whose filtered cells all hold a value.
        /// </summary>
        public IEnumerable<DataGridViewRow> GetNotEmptyRows(IEnumerable<DataGridViewRow> rows)
        {
            // A row with no filtered cells has no empty cells and so counts as not empty.
            return rows.Where(row => !GetEmptyCells(new[] { row }).Any());
        }

        public void Optimize()
        {
            // Without a data source no row is added.
            if (_dataGrid.DataSource == null)
                return;

            var rows = _dataGrid.Rows.Cast<DataGridViewRow>();
            // Example: three rows whose filtered cells are all filled give no empty cell, so the
            // callback adds a row; one empty filtered cell anywhere in the grid prevents it.
            if (GetEmptyCells(rows).Any() == false)
            {
                _addEmptyRow.Invoke();
            }
        }

        #region Raise events

        private void FireItemAdding(IVariableDescriptorViewModel variableDecorator)
        {
            var handler = ItemAdding;
            if (handler != null)
                handler.Invoke(this, variableDecorator);
        }

        private bool FireItemRemoving(IVariableDescriptorViewModel variableDecorator)
        {
            var handler = ItemRemoving;
            if (handler != null)
            {
                var eventArgs = new ActionEventArgs<IVariableDescriptorViewModel>(variableDecorator);
                handler.Invoke(this, eventArgs);
                // Removal is allowed unless a handler set Canceled; with no subscribers it is
                // allowed.
                return eventArgs.Canceled == false;
            }
            return true;
        }

        #endregion

        #endregion

        #region IDisposable

        public void Dispose()
        {
            if (_disposed)
                return;

            // Subscribers of Disposed, including the unsubscribing lambda from the constructor,
            // run before the flag is set; later calls return at once.
            var handler = Disposed;
            if (handler != null)
                handler.Invoke(this, EventArgs.Empty);

            _disposed = true;
        }

        #endregion
    }
}

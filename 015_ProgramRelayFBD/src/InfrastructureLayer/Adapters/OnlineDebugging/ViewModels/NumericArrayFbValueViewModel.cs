/*
 * Backs a numeric array editor and keeps a tri-state fix-all control and an overall apply flag in
 * step with its rows. OnRowPropertyChanged aggregates each row's IsFixed changes and raises
 * FixationChanged. Writing the aggregate pushes one flag to all rows, with the row handlers
 * detached. Each row's value editor is watched too, so a change in its IsApplyEnabled re-raises
 * the array-level IsApplyEnabled. A bool array indexed by RowIndex mirrors row fixation for
 * FixationByRows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Jalmenex.General;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels
{
    internal sealed class NumericArrayFbValueViewModel : ObservableRecipient
    {
        private readonly bool _canToggleAllFixationsByDefault;
        private readonly bool[] _fixationByRows;
        /// <summary>
        /// True means all rows are fixed, false means none are, and null means the rows are mixed.
        /// </summary>
        private bool? _areAllValuesFixed = false;
        private bool _isBufferSizeEnough = true;
        private IReadOnlyList<uint> _visibleElementIndexes = Array.Empty<uint>();

        public NumericArrayFbValueViewModel(
            ObservableCollection<NumericArrayRowViewModel> rows,
            bool canToggleAllFixationsByDefault)
        {
            _canToggleAllFixationsByDefault = canToggleAllFixationsByDefault;
            Rows = rows;
            foreach (var row in rows)
            {
                // Each row gets two subscriptions: one on its editor for validity and one on the
                // row for fixation. Only the second is detached during bulk fixation.
                row.ValueEditorViewModel.PropertyChanged += OnValueEditorViewModelPropertyChanged;
                row.PropertyChanged += OnRowPropertyChanged;
            }

            // Fixed in size from the initial rows; RowIndex values index into it, so they must
            // stay below Count.
            _fixationByRows = new bool[rows.Count];
        }

        public event EventHandler? FixationChanged;

        public IReadOnlyList<uint> VisibleElementIndexes
        {
            get => _visibleElementIndexes;
            set
            {
                _visibleElementIndexes = value ?? Array.Empty<uint>();
                OnPropertyChanged(nameof(VisibleElementIndexes));
            }
        }

        public ObservableCollection<NumericArrayRowViewModel> Rows { get; }

        public bool IsApplyEnabled
        {
            get
            {
                // Apply needs enough room in the buffer and a valid editor in every row; an empty
                // row set passes the second check.
                if (!_isBufferSizeEnough)
                {
                    return false;
                }

                return Rows.All(row => row.ValueEditorViewModel.IsApplyEnabled);
            }
        }

        public bool IsBufferOverflowWarningVisible => !IsBufferSizeEnough;

        public string BufferOverflowWarningMessage => Properties.Resources.OnlineDebugBufferOverflowWarning;

        public bool IsBufferSizeEnough
        {
            get => _isBufferSizeEnough;
            set
            {
                if (_isBufferSizeEnough == value)
                {
                    return;
                }

                _isBufferSizeEnough = value;
                OnPropertyChanged(nameof(IsBufferSizeEnough));
                OnPropertyChanged(nameof(IsApplyEnabled));
                OnPropertyChanged(nameof(IsBufferOverflowWarningVisible));
            }
        }

        public bool? AreAllValuesFixed
        {
            get => _areAllValuesFixed;
            set
            {
                if (_areAllValuesFixed == value)
                {
                    return;
                }

                // Asking for null from a non-null state flips the state, so a three-state checkbox
                // behaves as a two-state toggle. Example: the state is true, the UI writes null,
                // the state becomes false and every row is unfixed. A null-to-null write already
                // returned above.
                if (value is null && _areAllValuesFixed is not null)
                {
                    _areAllValuesFixed = !_areAllValuesFixed;
                }
                else
                {
                    _areAllValuesFixed = value;
                }

                OnPropertyChanged(nameof(AreAllValuesFixed));
                OnPropertyChanged(nameof(CanToggleAllFixations));

                if (_areAllValuesFixed is not null)
                {
                    UpdateAllValueFixation(_areAllValuesFixed.Value);
                }
            }
        }

        public IEnumerable<bool> FixationByRows
        {
            get => _fixationByRows;
            set
            {
                // There must be one flag per row; a length mismatch throws
                // InvalidOperationException. Row handlers remain attached, so every row that
                // actually changes triggers OnRowPropertyChanged.
                var valueArray = value.ToArray();

                if (valueArray.Length != _fixationByRows.Length)
                {
                    throw new InvalidOperationException();
                }

                for (var index = 0; index < valueArray.Length; index++)
                {
                    _fixationByRows[index] = valueArray[index];
                    Rows[index].IsFixed = valueArray[index];
                }
            }
        }

        /// <summary>
        /// Without the default permission, toggling needs at least one fixed row, that is, a state
        /// of true or null.
        /// </summary>
        public bool CanToggleAllFixations => _canToggleAllFixationsByDefault || AreAllValuesFixed is not false;

        private void OnRowPropertyChanged(
            object? sender,
            PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(NumericArrayRowViewModel.IsFixed))
            {
                return;
            }

            var row = sender as NumericArrayRowViewModel ?? throw new InvalidOperationException();
            _fixationByRows[row.RowIndex] = row.IsFixed;
            // Both checks are true for an empty row set, which therefore counts as all fixed.
            var isAllFixed = Rows.All(row => row.IsFixed);
            var isAllUnfixed = Rows.All(row => !row.IsFixed);

            // Writes the field, not the property, so recomputing the aggregate never pushes
            // fixation back into the rows.
            if (isAllFixed)
            {
                _areAllValuesFixed = true;
            }
            else if (isAllUnfixed)
            {
                _areAllValuesFixed = false;
            }
            else
            {
                _areAllValuesFixed = null;
            }

            OnPropertyChanged(nameof(AreAllValuesFixed));
            OnPropertyChanged(nameof(CanToggleAllFixations));
            FixationChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnValueEditorViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only editor validity matters here; other editor property changes are ignored.
            if (e.PropertyName == nameof(NumericFbValueViewModel.IsApplyEnabled))
            {
                OnPropertyChanged(nameof(IsApplyEnabled));
            }
        }

        private void UpdateAllValueFixation(bool isFixed)
        {
            // Detaching avoids a recompute and a FixationChanged for every row during the loop. A
            // single FixationChanged follows once all rows and the mirror array agree.
            UnsubscribeFromRowsChanges();
            Rows.ForEach(row => row.IsFixed = isFixed);

            for (var index = 0; index < _fixationByRows.Length; index++)
            {
                _fixationByRows[index] = isFixed;
            }

            SubscribeToRowsChanges();
            FixationChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SubscribeToRowsChanges()
        {
            foreach (var row in Rows)
            {
                row.PropertyChanged += OnRowPropertyChanged;
            }
        }

        private void UnsubscribeFromRowsChanges()
        {
            foreach (var row in Rows)
            {
                row.PropertyChanged -= OnRowPropertyChanged;
            }
        }
    }
}

/*
 * Backs a boolean array editor with a tri-state fix-all control that is kept in step with the
 * fixation flag of each row. A row's IsFixed change goes up through OnRowPropertyChanged, which
 * recomputes the aggregate and raises FixationChanged. Setting the aggregate goes down to every
 * row, with the row handlers detached so the change is not echoed back once per row. A bool array
 * indexed by RowIndex mirrors the rows' flags for FixationByRows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Jalmenex.General;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels
{
    internal sealed class BoolArrayFbValueViewModel : ObservableRecipient
    {
        private readonly bool _canToggleAllFixationsByDefault;
        private readonly bool[] _fixationByRows;
        /// <summary>
        /// True when every row is fixed, false when none is, null when the rows are mixed.
        /// </summary>
        private bool? _areAllValuesFixed = false;
        private bool _isBufferSizeEnough = true;
        private IReadOnlyList<uint> _visibleElementIndexes = Array.Empty<uint>();

        public BoolArrayFbValueViewModel(
            ObservableCollection<BoolArrayRowViewModel> rows,
            bool canToggleAllFixationsByDefault)
        {
            _canToggleAllFixationsByDefault = canToggleAllFixationsByDefault;
            Rows = rows;
            foreach (var row in rows)
            {
                row.PropertyChanged += OnRowPropertyChanged;
            }

            // Sized once from the initial rows; each row's RowIndex indexes this array, so it must
            // lie between 0 and Count - 1.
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

        public ObservableCollection<BoolArrayRowViewModel> Rows { get; }

        public bool IsApplyEnabled => _isBufferSizeEnough;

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

                // When a three-state checkbox cycles to null, the setter toggles the state
                // instead, so the mixed state cannot be picked directly. Example: the state is
                // false, the UI writes null, the state becomes true and every row is fixed.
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
                // There must be exactly one flag per row, or InvalidOperationException is thrown.
                // Handlers stay attached here, so each row that actually changes raises
                // OnRowPropertyChanged and FixationChanged.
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
        /// When the default flag is off, the toggle is offered only while some row is fixed, that
        /// is, when the state is true or null.
        /// </summary>
        public bool CanToggleAllFixations => _canToggleAllFixationsByDefault || AreAllValuesFixed is not false;

        private void OnRowPropertyChanged(
            object? sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(BoolArrayRowViewModel.IsFixed))
            {
                return;
            }

            // Only row view models are expected as senders; any other sender throws.
            var row = sender as BoolArrayRowViewModel ?? throw new InvalidOperationException();
            _fixationByRows[row.RowIndex] = row.IsFixed;
            // With no rows both checks are true, so an empty array reports all fixed.
            var isAllFixed = Rows.All(row => row.IsFixed);
            var isAllUnfixed = Rows.All(row => !row.IsFixed);

            // Sets the field rather than the property, so recomputing the aggregate never pushes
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

        private void UpdateAllValueFixation(bool isFixed)
        {
            // Detaching first keeps each row's change from re-entering OnRowPropertyChanged during
            // the loop; FixationChanged then fires only once, at the end.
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

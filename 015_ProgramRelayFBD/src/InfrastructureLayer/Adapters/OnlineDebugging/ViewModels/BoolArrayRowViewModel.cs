/*
 * Holds one boolean array element for the debug editor and tells user edits apart from values read
 * from the program. UpdateValueFromExternal records the last program value and suppresses edit
 * tracking while it writes Value. A direct write to Value marks the row as edited whenever the new
 * value differs from that last program value. The derived flags combine the edit and fixation
 * state with the current value for the view.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels
{
    internal sealed class BoolArrayRowViewModel : ObservableRecipient
    {
        private bool _isInputEnabled = true;
        private bool _isFixationEnabled = true;
        private bool _isFixed;
        /// <summary>
        /// True only while an external write runs, so the Value setter skips edit tracking.
        /// </summary>
        private bool _isUpdatedFromExternal;
        private bool _isUpdatedByInput;
        private bool _value;
        /// <summary>
        /// Last value received from the program; user input is compared against it.
        /// </summary>
        private bool _lastValueFromExternal;

        public BoolArrayRowViewModel(
            bool value,
            int startIndex,
            int rowIndex,
            string variableName)
        {
            _value = value;
            _lastValueFromExternal = value;
            RowIndex = rowIndex;
            // Example: startIndex 10 and rowIndex 2 give ElementIndex 12 and a name such as
            // Var[12].
            ElementIndex = startIndex + rowIndex;
            ElementName = $"{variableName}[{ElementIndex}]";
        }

        public int RowIndex { get; }

        public int ElementIndex { get; }

        public string ElementName { get; }

        public bool Value
        {
            get => _value;
            set
            {
                if (_value == value)
                {
                    return;
                }

                _value = value;

                if (!_isUpdatedFromExternal)
                {
                    // Editing back to the last program value clears the edited flag. Example: the
                    // program sends true and the user picks false, so the row is edited; when the
                    // user picks true again, the flag drops.
                    IsUpdatedByInput = _value != _lastValueFromExternal;
                }

                OnPropertyChanged(nameof(Value));
                OnPropertyChanged(nameof(IsEditedOrFixedAndTrueSelected));
                OnPropertyChanged(nameof(IsEditedOrFixedAndFalseSelected));
            }
        }

        public bool IsFixed
        {
            get => _isFixed;
            set
            {
                if (_isFixed == value)
                {
                    return;
                }

                _isFixed = value;
                OnPropertyChanged(nameof(IsFixed));
                OnPropertyChanged(nameof(IsEditedOrFixed));
                OnPropertyChanged(nameof(IsEditedOrFixedAndTrueSelected));
                OnPropertyChanged(nameof(IsEditedOrFixedAndFalseSelected));
            }
        }

        public bool IsInputEnabled
        {
            get => _isInputEnabled;
            set
            {
                if (_isInputEnabled == value)
                {
                    return;
                }

                _isInputEnabled = value;
                OnPropertyChanged(nameof(IsInputEnabled));
            }
        }

        public bool IsFixationEnabled
        {
            get => _isFixationEnabled;
            set
            {
                if (_isFixationEnabled == value)
                {
                    return;
                }

                _isFixationEnabled = value;
                OnPropertyChanged(nameof(IsFixationEnabled));
            }
        }

        public bool IsUpdatedByInput
        {
            get => _isUpdatedByInput;
            // Private, so only the Value setter decides whether the row counts as edited.
            private set
            {
                if (_isUpdatedByInput == value)
                {
                    return;
                }

                _isUpdatedByInput = value;
                OnPropertyChanged(nameof(IsUpdatedByInput));
                OnPropertyChanged(nameof(IsEditedOrFixed));
                OnPropertyChanged(nameof(IsEditedOrFixedAndTrueSelected));
                OnPropertyChanged(nameof(IsEditedOrFixedAndFalseSelected));
            }
        }

        public bool IsEditedOrFixed => IsUpdatedByInput || IsFixed;

        public bool IsEditedOrFixedAndTrueSelected => IsEditedOrFixed && Value;

        public bool IsEditedOrFixedAndFalseSelected => IsEditedOrFixed && !Value;

        public string VariableType => Resources.BooleanType;

        public void UpdateValueFromExternal(bool value)
        {
            // While the row is edited or fixed, program values are ignored and the last external
            // value is not updated, so a later revert compares against the older value.
            if (IsUpdatedByInput || IsFixed)
            {
                return;
            }

            _lastValueFromExternal = value;
            _isUpdatedFromExternal = true;
            Value = value;
            _isUpdatedFromExternal = false;
        }
    }
}

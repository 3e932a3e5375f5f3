using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using Jalmenex.InterfaceLora.Infrastructure.Adapters.Validation;

namespace Jalmenex.InterfaceLora.Infrastructure.Adapters.ViewModels
{
    /// <summary>
    /// One edited text field with its label and warning. A value that passes the validator is
    /// handed to the update action; one that fails only shows the warning.
    /// </summary>
    internal sealed class ValidatedParameterViewModel : ObservableObject
    {
        private readonly IValidator<string> _validator;
        private readonly Action<string> _updateValue;
        private readonly Regex _inputFilter;
        private string _value;
        private bool _isWarningVisible;
        private string _warningMessage = string.Empty;

        public ValidatedParameterViewModel(string value, string description, IValidator<string> validator,
            Action<string> updateValue, Regex inputFilter)
        {
            _value = value;
            Description = description;
            _validator = validator;
            _updateValue = updateValue;
            _inputFilter = inputFilter;
        }

        public string Description { get; }

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                var result = _validator.Validate(value);
                WarningMessage = result.Message;
                IsWarningVisible = !result.IsSuccessful;
                if (result.IsSuccessful)
                {
                    _updateValue(value);
                }

                OnPropertyChanged(nameof(Value));
            }
        }

        public bool IsWarningVisible
        {
            get => _isWarningVisible;
            set
            {
                _isWarningVisible = value;
                OnPropertyChanged(nameof(IsWarningVisible));
            }
        }

        public string WarningMessage
        {
            get => _warningMessage;
            private set
            {
                _warningMessage = value;
                OnPropertyChanged(nameof(WarningMessage));
            }
        }

        /// <summary>
        /// The filter matches what may not be typed, as [^0-9]+ does for a number. A filter that
        /// matches empty text, such as .*, names no character and lets everything through.
        /// </summary>
        public bool IsInputAllowed(string text)
        {
            return _inputFilter.IsMatch(string.Empty) || !_inputFilter.IsMatch(text);
        }
    }
}

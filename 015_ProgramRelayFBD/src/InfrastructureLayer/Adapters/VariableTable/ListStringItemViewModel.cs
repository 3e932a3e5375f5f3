/*
 * Grid item holding a number and a string value. Both setters clear the property's previous error
 * first, then store the new text only when the base's Validate accepts it. They raise a change
 * notification either way, so the bound cell re-reads what is actually stored. The service
 * provider passed to the base is the presenter.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using MVP;
    using Properties;
    using VariablesTable.Validation;

    /// <summary>View-модель элемента словарных строк типа ENUM.</summary>
    public sealed class ListStringItemViewModel : BaseViewModelWithDataAnnotation
    {
        private string _number;
        private string _value;

        public ListStringItemViewModel(string number, string value, IServiceProvider serviceProvider) : base(
            serviceProvider)
        {
            _number = number;
            _value = value;
        }

        public string Number
        {
            get => _number;
            set
            {
                // Setting the same text again does nothing and raises no notification.
                if (_number == value)
                {
                    return;
                }

                RemoveError(nameof(Number));

                if (Validate(value, nameof(Number)))
                {
                    _number = value;
                }

                // Raised even when validation rejected the text, so the grid shows the kept value
                // again.
                OnPropertyChanged(nameof(Number));
            }
        }

        /// <summary>Перечисляемое состояение на раздмещение для класса <see cref="MappingParameterViewModel"/>.</summary>
        [Required(
            AllowEmptyStrings = false,
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.StringValueContainsSpace))]
        [StringLength(
            252,
            MinimumLength = 1,
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.VariableTable_EnumValueLengthRange))]
        [MappingParameterEnumValueValidator]
        public string Value
        {
            get => _value;
            set
            {
                // Compared before pipe removal, so "On|" over a stored "On" still runs the rest
                // and ends with the same value.
                if (string.Equals(_value, value, StringComparison.InvariantCulture))
                {
                    return;
                }

                // Pipes are removed before validation, so "On|Off" is checked and stored as
                // "OnOff". Null stays null and is rejected by Required.
                value = value?.Replace("|", string.Empty);
                RemoveError(nameof(Value));

                if (Validate(value, nameof(Value)))
                {
                    _value = value;
                }

                OnPropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// Used only by the presenter's renumbering. It neither validates nor notifies.
        /// </summary>
        public void UpdateNumberWithoutValidation(string number)
        {
            _number = number;
        }
    }
}

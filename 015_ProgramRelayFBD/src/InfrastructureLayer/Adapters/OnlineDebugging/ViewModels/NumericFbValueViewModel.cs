/*
 * Base for numeric value editors. Assigning UserInput validates the text. A valid string is handed
 * to the subclass parser and hides the warning, while an invalid one shows the warning with the
 * validator's message. Change notifications and UserInputChanged follow every assignment, and
 * Apply is enabled only while no warning is shown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Validation;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels;

internal abstract class NumericFbValueViewModel : ObservableRecipient
{

    public string WarningMessage { get; private set; } = string.Empty;

    public bool IsFixed { get; set; }

    private string _userInput = string.Empty;

    private readonly IValueValidator _valueValidator;

    public event EventHandler UserInputChanged;

    protected NumericFbValueViewModel(IValueValidator validator, string variableName)
    {
        _valueValidator = validator;
        VariableName = variableName;
        // The name is shown only when it is not null, so an empty name still counts as visible.
        IsVariableNameVisible = variableName != null;
    }

    public string UserInput
    {
        get => _userInput;
        set
        {
            // The text is kept even when invalid. The typed value keeps its last valid result.
            _userInput = value;
            var validationResult = _valueValidator.Validate(value);
            if (validationResult.IsSuccessful)
            {
                UpdateValueByParsing(value);
                // WarningMessage is not cleared here, only hidden, so it keeps the last failure
                // text.
                IsWarningVisible = false;
            }
            else
            {
                IsWarningVisible = true;
                WarningMessage = validationResult.Message;
                OnPropertyChanged(nameof(WarningMessage));
            }

            OnPropertyChanged(nameof(IsWarningVisible));
            OnPropertyChanged(nameof(IsApplyEnabled));

            // Raised on every assignment, including those a subclass makes from its Value setter.
            UserInputChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public bool IsWarningVisible { get; set; }

    public bool IsApplyEnabled => !IsWarningVisible;

    public virtual double Width => 275;

    public double Height => 160;

    public virtual double ValueInputWidth => 100;

    public string VariableName { get; set; }

    public bool IsVariableNameVisible { get; set; }

    protected abstract void UpdateValueByParsing(string value);
}

/*
 * Base for dialog value editors. Each assignment to UserInput strips spaces and validates the
 * result. On success the subclass parses it into Value; on failure the validator's warning is
 * shown. IsApplyEnabled is simply the inverse of the warning flag.
 */
using MVP;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Validation;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;

internal abstract class VariableValueEditorViewModel : BaseViewModel
{
    private readonly IValueValidator _valueValidator;
    private string _userInput = string.Empty;

    protected VariableValueEditorViewModel(IValueValidator validator)
    {
        _valueValidator = validator;
    }

    public abstract object Value { get; }

    public string UserInput
    {
        get { return _userInput; }
        set
        {
            _userInput = value;
            // Only ordinary spaces are removed, so "1 000" is validated and parsed as "1000" while
            // UserInput keeps the typed text.
            var userInputWithoutSpaces = value.Replace(" ", string.Empty);

            var validationResult = _valueValidator.Validate(userInputWithoutSpaces);

            if (validationResult.IsSuccessful)
            {
                UpdateValueByParsing(userInputWithoutSpaces);
                IsWarningVisible = false;
            }
            else
            {
                // On failure Value keeps the last successfully parsed value.
                IsWarningVisible = true;
                WarningMessage = validationResult.Message;
                OnPropertyChanged(nameof(WarningMessage));
            }

            OnPropertyChanged(nameof(IsWarningVisible));
            OnPropertyChanged(nameof(IsApplyEnabled));
        }
    }

    public bool IsWarningVisible { get; set; }
    public bool IsApplyEnabled => !IsWarningVisible;
    public string WarningMessage { get; private set; } = string.Empty;

    protected abstract void UpdateValueByParsing(string value);
}

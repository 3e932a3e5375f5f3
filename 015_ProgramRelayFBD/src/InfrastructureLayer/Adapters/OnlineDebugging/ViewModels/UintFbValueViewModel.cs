/*
 * Editor for a uint value. It parses valid input into a uint, and setting Value writes it back
 * through UserInput, so the text, warning state and notifications stay in step. For long variable
 * names the dialog grows wider.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Validation;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels;

internal class UintFbValueViewModel : NumericFbValueViewModel
{
    private const int FittedCharactersCount = 20;

    private const int MaxCharactersCount = 25;

    private const int DefaultWidth = 275;

    private const int PixelsPerCharacter = 7;

    private uint _value;

    public UintFbValueViewModel(string value, UintValueValidator validator, string variableName)
        : base(validator, variableName)
    {
        // The initial string goes through validation. An invalid one shows the warning and leaves
        // the value at 0.
        UserInput = value;
    }

    public uint Value
    {
        get => _value;
        set
        {
            _value = value;
            // This runs the full validation path and raises UserInputChanged.
            UserInput = _value.ToString();
            OnPropertyChanged(nameof(UserInput));
        }
    }

    protected override void UpdateValueByParsing(string value)
    {
        // Called only after validation succeeded, and parses with the current culture.
        _value = uint.Parse(value);
    }

    public override double Width
    {
        get
        {
            // Name length is capped at 25 characters; a null name counts as zero and so falls into the
            // default width.
            var variableNameCharactersCount = (VariableName?.Length ?? 0) < MaxCharactersCount ? VariableName?.Length ?? 0 : MaxCharactersCount;
            // Worked numbers: 23 characters give 275 + 3 * 7 = 296. 30 characters are capped at 25
            // and give 275 + 35 = 310. 20 or fewer give 275.
            return variableNameCharactersCount <= FittedCharactersCount 
                ? DefaultWidth
                : DefaultWidth + ((variableNameCharactersCount - FittedCharactersCount) * PixelsPerCharacter);
        }
    }
}

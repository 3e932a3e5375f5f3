/*
 * Holds a single boolean value with an optional variable name and sizes its panel from the length
 * of that name.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels
{
    internal class BoolFbValueViewModel : ObservableRecipient
    {
        private const int FittedCharactersCount = 17;
        private const int MaxCharactersCount = 25;
        private const int DefaultWidth = 250;
        private const int PixelsPerCharacter = 7;

        public BoolFbValueViewModel(bool newValue, string? variableName = null)
        {
            VariableName = variableName;
            IsVariableNameVisible = variableName is not null;
            Value = newValue;
        }

        public string? VariableName { get; set; }

        public bool IsVariableNameVisible { get; set; }

        public bool IsFixed { get; set; }

        public bool Value { get; set; }

        public double Width
        {
            get
            {
                // Names up to 17 characters keep the default width of 250, and each extra
                // character adds 7, up to 25 characters. Example: a 20-character name gives 250 +
                // 3 × 7 = 271, and a 30-character name gives 250 + 8 × 7 = 306.
                var charactersCount = VariableName?.Length < MaxCharactersCount ? VariableName.Length : MaxCharactersCount;

                return charactersCount <= FittedCharactersCount
                    ? DefaultWidth
                    : DefaultWidth + (charactersCount - FittedCharactersCount) * PixelsPerCharacter;
            }
        }

        public double Height => 160;
    }
}

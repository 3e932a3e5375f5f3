/*
 * Edits a float value as text, using an injected converter to format and parse it. Setting Value
 * writes the formatted text into UserInput using the current culture. UpdateValueByParsing turns
 * text back into the stored float without reformatting the text.
 */
using System;
using System.Globalization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Converters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Validation;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels
{
    internal class FloatFbValueViewModel : NumericFbValueViewModel
    {
        private const int FittedCharactersCount = 20;
        private const int MaxCharactersCount = 25;
        private const int DefaultWidth = 275;
        private const int PixelsPerCharacter = 7;
        private readonly IFloatStringConverter _converter;
        private float _value;

        public FloatFbValueViewModel(
            string value,
            FloatValueValidator validator,
            IFloatStringConverter converter,
            string? variableName)
            : base(validator, variableName)
        {
            _converter = converter ?? throw new ArgumentNullException(nameof(converter));

            UserInput = value;
        }

        public float Value
        {
            get => _value;
            set
            {
                _value = value;
                UserInput = _converter.ConvertToString(_value, CultureInfo.CurrentCulture);
                OnPropertyChanged(nameof(UserInput));
            }
        }

        protected override void UpdateValueByParsing(string value)
        {
            // A failed conversion surfaces as a FormatException rather than a return value. On
            // success only the field changes, so no Value notification is raised here.
            if (!_converter.TryConvertFromString(value, out var newValue))
            {
                throw new FormatException();
            }

            _value = newValue;
        }

        public override double Width
        {
            get
            {
                // Same sizing rule as the boolean view, with a base width of 275 and 20 fitted
                // characters. Example: a 23-character name gives 275 + 3 × 7 = 296, and names of
                // 25 or more characters give 310.
                var charactersCount = VariableName?.Length < MaxCharactersCount ? VariableName.Length : MaxCharactersCount;

                return charactersCount <= FittedCharactersCount
                    ? DefaultWidth
                    : DefaultWidth + (charactersCount - FittedCharactersCount) * PixelsPerCharacter;
            }
        }
    }
}

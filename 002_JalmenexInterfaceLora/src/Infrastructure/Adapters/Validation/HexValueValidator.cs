/*
 * Checks that a string is made only of uppercase hex digits and has exactly the length that the
 * bit count implies. The character check comes first, so a bad character is reported before a
 * wrong length.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.InterfaceLora.Properties;
using System.Text.RegularExpressions;

namespace Jalmenex.InterfaceLora.Infrastructure.Adapters.Validation
{
    internal sealed class HexValueValidator : IValidator<string>
    {
        private readonly int _charactersCount;
        private readonly Regex _validCharactersRegex;

        public HexValueValidator(int maxBitCount)
        {
            // Four bits per hex digit: 32 bits give 8 characters. Integer division drops any
            // remainder, so 30 bits give 7.
            _charactersCount = maxBitCount / 4;
            _validCharactersRegex = new Regex("^[0-9A-F]+$");
        }

        public ValidationResult Validate(string? value)
        {
            // Null, empty text and lowercase letters all fail this check.
            if (value is null || !_validCharactersRegex.IsMatch(value))
            {
                return new ValidationResult(string.Format(Resources.InvalidCharacterError, "0-9, A-F"));
            }
            else if (value.Length != _charactersCount)
            {
                return new ValidationResult(string.Format(Resources.InputMustContainCertainCharactersCount, _charactersCount));
            }

            return ValidationResult.Success;
        }
    }
}

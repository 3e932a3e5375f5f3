/*
 * Checks that a decimal string holds a number within a ushort range.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.InterfaceLora.Properties;

namespace Jalmenex.InterfaceLora.Infrastructure.Adapters.Validation
{
    internal sealed class UshortValueValidator : IValidator<string>
    {
        private readonly ushort _minValue;
        private readonly ushort _maxValue;

        public UshortValueValidator(ushort minValue = 0, ushort maxValue = ushort.MaxValue)
        {
            _minValue = minValue;
            _maxValue = maxValue;
        }

        public ValidationResult Validate(string value)
        {
            // Parsed as a uint, so a value such as "70000" parses and then fails the range check,
            // giving the range message instead of a parse failure.
            var result = uint.TryParse(value, out var convertedNumber);

            if (!result || convertedNumber < _minValue || convertedNumber > _maxValue)
            {
                return new ValidationResult(string.Format(Resources.ValueRange, _minValue, _maxValue));
            }

            return ValidationResult.Success;
        }
    }
}

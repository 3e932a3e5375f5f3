/*
 * Checks that a decimal string parses to a uint within an inclusive range. The minimum is fixed,
 * but ChangeMaxValue can move the maximum, and the presenter uses this to fit the register count.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.InterfaceLora.Properties;

namespace Jalmenex.InterfaceLora.Infrastructure.Adapters.Validation
{
    internal sealed class UintValueValidator : IValidator<string>
    {
        private readonly uint _minValue;
        private uint _maxValue;

        public UintValueValidator(uint minValue = 0, uint maxValue = uint.MaxValue)
        {
            _minValue = minValue;
            _maxValue = maxValue;
        }

        public ValidationResult Validate(string value)
        {
            var result = uint.TryParse(value, out var convertedNumber);

            if (!result || convertedNumber < _minValue || convertedNumber > _maxValue)
            {
                // The message shows the bounds that are current when validation runs.
                return new ValidationResult(string.Format(Resources.ValueRange, _minValue, _maxValue));
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Affects only later Validate calls. Earlier results are not rechecked here.
        /// </summary>
        public void ChangeMaxValue(uint maxValue)
        {
            _maxValue = maxValue;
        }
    }
}

/*
 * Checks that a hexadecimal string parses to a uint within fixed bounds. The error message shows
 * both bounds as eight hex digits grouped in byte pairs.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.InterfaceLora.Properties;
using System.Globalization;
using System.Text;

namespace Jalmenex.InterfaceLora.Infrastructure.Adapters.Validation
{
    internal class HexValueRangeValidator : IValidator<string>
    {
        private readonly uint _minValue;

        private readonly uint _maxValue;

        public HexValueRangeValidator(uint minValue, uint maxValue)
        {
            _minValue = minValue;
            _maxValue = maxValue;
        }

        public ValidationResult Validate(string value)
        {
            // HexNumber allows surrounding whitespace but no "0x" prefix. Null, empty text or more
            // than eight significant digits fail to parse.
            var parseResult = uint.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var convertedNumber);

            // A parse failure and an out-of-range value produce the same message.
            if (!parseResult || convertedNumber < _minValue || convertedNumber > _maxValue)
            {
                return new ValidationResult(string.Format(Resources.ValueRange,
                    FormatHexWithSpaces(_minValue),
                    FormatHexWithSpaces(_maxValue)));
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Pads to eight uppercase hex digits and inserts a space between each pair. For example,
        /// 0x1A2B becomes "00 00 1A 2B".
        /// </summary>
        private static string FormatHexWithSpaces(uint value)
        {
            var hex = value.ToString("X8");
            var sb = new StringBuilder();

            for (var i = 0; i < hex.Length; i += 2)
            {
                if (i > 0)
                {
                    sb.Append(' ');
                }

                sb.Append(hex, i, 2);
            }

            return sb.ToString();
        }
    }
}

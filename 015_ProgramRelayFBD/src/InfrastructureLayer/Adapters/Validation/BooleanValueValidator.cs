/*
 * Accepts only 0 or 1 once whitespace is removed, so " 1 " passes. Null, other numbers and
 * non-numeric text get the range message for 0 to 1.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Validation
{
    internal sealed class BooleanValueValidator : BaseValueValidator
    {
        public override ValidationResult Validate(string value)
        {
            if (value == null)
            {
                return new ValidationResult(string.Format(Resources.ValueRangeString, 0, 1));
            }

            var text = RemoveWhiteSpaces(value);
            // The unsigned parse turns away text such as -1 or abc, and 2 parses but fails the
            // 0-or-1 check.
            if (!uint.TryParse(text, out var number) || (number != 0 && number != 1))
            {
                return new ValidationResult(string.Format(Resources.ValueRangeString, 0, 1));
            }

            return Jalmenex.ExternalInterfaces.ValidationResult.Success;
        }
    }
}

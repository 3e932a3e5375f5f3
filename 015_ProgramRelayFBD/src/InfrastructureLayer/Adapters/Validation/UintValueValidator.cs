/*
 * Accepts any text that parses as a 32-bit unsigned integer once whitespace is removed, so "1 000"
 * passes as 1000.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Validation
{
    internal sealed class UintValueValidator : BaseValueValidator
    {
        public override ValidationResult Validate(string value)
        {
            if (value == null)
            {
                // The bounds shown are 0 and 4294967295.
                return new ValidationResult(string.Format(Resources.ValueRangeString, uint.MinValue, uint.MaxValue));
            }

            var text = RemoveWhiteSpaces(value);
            // Values such as 4294967296, and negatives, fail the parse itself, so no separate
            // range check follows.
            if (!uint.TryParse(text, out _))
            {
                return new ValidationResult(string.Format(Resources.ValueRangeString, uint.MinValue, uint.MaxValue));
            }

            return Jalmenex.ExternalInterfaces.ValidationResult.Success;
        }
    }
}

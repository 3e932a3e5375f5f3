/*
 * Checks that text, with whitespace removed, converts to a float through the injected converter.
 * Null, text that does not convert, and NaN all fail with a message naming the full float range.
 */
using System;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Converters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Validation
{
    internal sealed class FloatValueValidator : BaseValueValidator
    {
        private readonly IFloatStringConverter _converter;

        public FloatValueValidator(IFloatStringConverter converter)
        {
            // The converter is required; passing null throws at construction.
            _converter = converter ?? throw new ArgumentNullException(nameof(converter));
        }

        public override ValidationResult Validate(string value)
        {
            if (value == null)
            {
                // The message embeds float.MinValue and float.MaxValue, formatted by
                // string.Format.
                return new ValidationResult(string.Format(Resources.ValueRangeString, float.MinValue, float.MaxValue));
            }

            var text = RemoveWhiteSpaces(value);
            // NaN is rejected even when the converter accepts it. Infinities are not checked here,
            // so they pass if the converter returns them.
            if (!_converter.TryConvertFromString(text, out var floatNumber) || float.IsNaN(floatNumber))
            {
                return new ValidationResult(string.Format(Resources.ValueRangeString, float.MinValue, float.MaxValue));
            }

            return Jalmenex.ExternalInterfaces.ValidationResult.Success;
        }
    }
}

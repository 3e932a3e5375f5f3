/*
 * Checks autosave period text: after trimming, it must parse as an int between 1 and 120 minutes
 * inclusive. Every failure, whether null, blank, non-numeric or out of range, returns the same
 * message built from the two bounds.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Validation;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.Validation;

public sealed class AutosavePeriodInputValidator : IValueValidator
{
    private const int MinPeriodMinutes = 1;
    private const int MaxPeriodMinutes = 120;

    public ValidationResult Validate(string value)
    {
        if (value == null)
            return CreateValidationError();

        value = value.Trim();
        if (value.Length == 0 ||
            !int.TryParse(value, out var parsedValue))
        {
            return CreateValidationError();
        }

        // Example: " 15 " trims to 15 and passes, while "0" and "121" parse but fail this range
        // check.
        if (parsedValue < MinPeriodMinutes ||
            parsedValue > MaxPeriodMinutes)
        {
            return CreateValidationError();
        }

        return ValidationResult.Success;
    }

    private static ValidationResult CreateValidationError() =>
        new(
            false,
            string.Format(
                Resources.AutosavePeriodValueRange,
                MinPeriodMinutes,
                MaxPeriodMinutes));
}

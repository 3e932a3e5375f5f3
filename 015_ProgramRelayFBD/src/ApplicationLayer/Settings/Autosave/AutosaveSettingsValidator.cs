/*
 * Checks an autosave period against inclusive bounds: with 1 and 60, the periods 1 and 60 pass,
 * while 0 and 61 fail with a message naming both bounds.
 */
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    public static class AutosaveSettingsValidator
    {
        internal static ValidationResult ValidatePeriod(int periodMinutes, int minPeriodMinutes, int maxPeriodMinutes)
        {
            if (periodMinutes < minPeriodMinutes || periodMinutes > maxPeriodMinutes)
            {
                return new ValidationResult(false,
                    $"Autosave period must be from {minPeriodMinutes} to {maxPeriodMinutes} minutes.");
            }

            return ValidationResult.Success;
        }
    }
}

/*
 * Converts screen grid settings between a string-based store model and the typed
 * ScreenGridSettingsConfig. Booleans are written as lowercase text and the step as a number
 * string, and both are parsed back with fallback defaults.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings
{
    internal static class ScreenGridSettingsConfigConverter
    {
        internal static ScreenGridSettingsConfig From(ScreenGridSettingsConfigStoreModel? storeModel)
        {
            if (storeModel == null)
                return new ScreenGridSettingsConfig();

            return new ScreenGridSettingsConfig
            {
                IsGridEnabled = ParseGridEnabledOrDefault(storeModel.IsGridEnabled),
                GridStep = ParseGridStepOrDefault(storeModel.GridStep)
            };
        }

        internal static ScreenGridSettingsConfigStoreModel To(ScreenGridSettingsConfig? model)
        {
            var source = model ?? new ScreenGridSettingsConfig();

            // bool.TrueString is "True", so lowercasing gives exactly the "true" that
            // ParseGridEnabledOrDefault accepts.
            return new ScreenGridSettingsConfigStoreModel
            {
                IsGridEnabled = source.IsGridEnabled
                    ? bool.TrueString.ToLowerInvariant()
                    : bool.FalseString.ToLowerInvariant(),

                GridStep = source.GridStep.ToString()
            };
        }

        private static bool ParseGridEnabledOrDefault(string? value)
        {
            // Only the exact lowercase strings match. "True", null or any other text yields false,
            // the same as a disabled grid.
            return value switch
            {
                "true" => true,
                "false" => false,
                _ => false
            };
        }

        private static int ParseGridStepOrDefault(string? value)
        {
            // Null or unparseable text gives a step of 10. Any parsed integer, including zero or a
            // negative number, is returned as is.
            return int.TryParse(value, out var result)
                ? result
                : 10;
        }
    }
}

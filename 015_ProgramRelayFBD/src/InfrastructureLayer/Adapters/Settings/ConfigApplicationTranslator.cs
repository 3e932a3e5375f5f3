/*
 * Maps application configuration between the persisted store model and the domain
 * ConfigApplication, copying each field one to one in both directions. The screen grid part goes
 * through ScreenGridSettingsConfigConverter, which also parses its string fields. Both methods
 * replace null input with a newly constructed object, so neither ever returns null.
 */
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings
{
    internal static class ConfigApplicationTranslator
    {
        internal static ConfigApplication From(ConfigApplicationStoreModel? storeModel)
        {
            // A missing store model yields a default ConfigApplication rather than null, so the
            // domain side does not need a null check.
            if (storeModel == null)
                return new ConfigApplication();

            // RecentFile falls back to an empty ArrayList when the store has none. The other
            // fields are copied unchanged, apart from the grid settings, which are converted.
            return new ConfigApplication
            {
                WatchPanelVisible = storeModel.WatchPanelVisible,
                VariablesPanelVisible = storeModel.VariablesPanelVisible,
                IndicationPanelState = storeModel.IndicationPanelState,
                IsOfflineMode = storeModel.IsOfflineMode,
                RecentFile = storeModel.RecentFile ?? new System.Collections.ArrayList(),
                ApplicationSettingsConfig = storeModel.ApplicationSettingsConfig,
                ScreenGridSettingsConfig = ScreenGridSettingsConfigConverter.From(storeModel.ScreenGridSettingsConfig),
                IsDefaultGroupingLibrary = storeModel.IsDefaultGroupingLibrary,
                ColorBackgroundValue = storeModel.ColorBackgroundValue,
                IsChangedBackgroundValue = storeModel.IsChangedBackgroundValue,
                IdCommandViewLibrary = storeModel.IdCommandViewLibrary,
                Device = storeModel.Device
            };
        }

        internal static ConfigApplicationStoreModel To(ConfigApplication? model)
        {
            // A null model is written as the defaults of a new ConfigApplication, so the store
            // model is still fully populated. RecentFile is assigned by reference, so the store
            // model and the domain object share the same list.
            var source = model ?? new ConfigApplication();

            return new ConfigApplicationStoreModel
            {
                WatchPanelVisible = source.WatchPanelVisible,
                VariablesPanelVisible = source.VariablesPanelVisible,
                IndicationPanelState = source.IndicationPanelState,
                IsOfflineMode = source.IsOfflineMode,
                RecentFile = source.RecentFile,
                ApplicationSettingsConfig = source.ApplicationSettingsConfig,
                ScreenGridSettingsConfig = ScreenGridSettingsConfigConverter.To(source.ScreenGridSettingsConfig),
                IsDefaultGroupingLibrary = source.IsDefaultGroupingLibrary,
                ColorBackgroundValue = source.ColorBackgroundValue,
                IsChangedBackgroundValue = source.IsChangedBackgroundValue,
                IdCommandViewLibrary = source.IdCommandViewLibrary,
                Device = source.Device
            };
        }
    }
}

/*
 * Keeps the application settings as one cached ApplicationSettingsConfig store model and
 * translates between it and the domain ApplicationSettings. Deserialize fills the cache from an
 * IApplicationSettingsDataSerializer. Load turns the cache into domain settings, and Store turns
 * domain settings back into a new cache object. GetStoreModels exposes the cache itself. Both
 * Deserialize and GetStoreModels make sure the cache has an AutosaveSettingsConfig before anyone
 * reads it.
 */
using System;
using ProgramRelayFBD.ApplicationLayer.Settings;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.StoreModels;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;

public sealed class ApplicationSettingsRepository : IApplicationSettingsRepository, IApplicationSettingsSerializer
{
    /// <summary>
    /// Cached store model; null until Deserialize, Store or GetStoreModels first assigns it.
    /// </summary>
    private ApplicationSettingsConfig _applicationSettingsConfig;

    private static class Translator
    {
        public static ApplicationSettingsConfig To(ApplicationSettings settings)
        {
            return new ApplicationSettingsConfig
            {
                AutosaveSettingsConfig = new AutosaveSettingsConfig
                {
                    IsEnabled = settings.AutosaveSettings.IsEnabled,
                    PeriodMinutes = settings.AutosaveSettings.PeriodMinutes,
                    SaveToProjectDirectory = settings.AutosaveSettings.SaveToProjectDirectory,
                    BackupDirectory = settings.AutosaveSettings.BackupDirectory
                }
            };
        }

        public static ApplicationSettings From(ApplicationSettingsConfig storeModel)
        {
            // A null store model or a missing autosave section falls back to a new
            // AutosaveSettingsConfig with its default field values.
            var autosaveSettings = storeModel?.AutosaveSettingsConfig ?? new AutosaveSettingsConfig();

            try
            {
                var autosave = AutosaveSettings.Create(autosaveSettings.IsEnabled,
                                                       autosaveSettings.PeriodMinutes,
                                                       autosaveSettings.SaveToProjectDirectory,
                                                       GetBackupDirectory(autosaveSettings.BackupDirectory));
                
                return new ApplicationSettings(autosave);
            }
            catch (ArgumentException)
            {
                // If AutosaveSettings.Create rejects any stored value with an ArgumentException,
                // the whole settings object is replaced by defaults, not just the bad field.
                return ApplicationSettings.CreateDefaults(GetDefaultBackupDirectory());
            }
        }

        /// <summary>
        /// A null, empty or whitespace-only directory such as "  " is replaced by the default
        /// autosave path before validation.
        /// </summary>
        private static string GetBackupDirectory(string backupDirectory)
        {
            if (!string.IsNullOrWhiteSpace(backupDirectory))
            {
                return backupDirectory;
            }

            return GetDefaultBackupDirectory();
        }

        private static string GetDefaultBackupDirectory()
        {
            return Brand.Current.AutosavePath;
        }
    }

    public void Store(ApplicationSettings settings)
    {
        if (settings == null)
        {
            throw new ArgumentNullException(nameof(settings));
        }

        // Assigns a new object rather than updating the old one, so a reference returned earlier
        // by GetStoreModels no longer reflects what is stored.
        _applicationSettingsConfig = Translator.To(settings);
    }

    public ApplicationSettings Load()
    {
        return Translator.From(GetStoreModels());
    }

    public void Deserialize(IApplicationSettingsDataSerializer serializer)
    {
        if (serializer == null)
        {
            throw new ArgumentNullException(nameof(serializer));
        }

        // A serializer that returns null yields an empty config instead of a null cache.
        _applicationSettingsConfig = serializer.Load() ?? new ApplicationSettingsConfig();
        EnsureAutosaveSettingsConfig(_applicationSettingsConfig);
    }

    public ApplicationSettingsConfig GetStoreModels()
    {
        // Lazily creates the cache when nothing has been stored or deserialized yet.
        if (_applicationSettingsConfig == null)
        {
            _applicationSettingsConfig = new ApplicationSettingsConfig();
        }

        EnsureAutosaveSettingsConfig(_applicationSettingsConfig);

        return _applicationSettingsConfig;
    }

    private static void EnsureAutosaveSettingsConfig(ApplicationSettingsConfig config)
    {
        if (config.AutosaveSettingsConfig == null)
        {
            config.AutosaveSettingsConfig = new AutosaveSettingsConfig();
        }
    }
}

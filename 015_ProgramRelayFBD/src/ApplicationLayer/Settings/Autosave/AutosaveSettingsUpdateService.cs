/*
 * Writes a resolved autosave backup directory into the application settings and stores them. It
 * does nothing when the resolve result says no update is needed.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    public sealed class AutosaveSettingsUpdateService : IAutosaveSettingsUpdateService
    {
        private readonly IApplicationSettingsRepository _settingsRepository;

        public AutosaveSettingsUpdateService(IApplicationSettingsRepository settingsRepository)
        {
            _settingsRepository = settingsRepository ?? throw new ArgumentNullException(nameof(settingsRepository));
        }

        public void Update(
            ApplicationSettings settings,
            AutosaveBackupDirectoryResolveResult backupDirectoryResolveResult)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            if (backupDirectoryResolveResult == null)
            {
                throw new ArgumentNullException(nameof(backupDirectoryResolveResult));
            }

            if (!backupDirectoryResolveResult.ShouldUpdateSettings)
            {
                return;
            }

            AutosaveSettings current = settings.AutosaveSettings;

            // The enabled flag and period carry over unchanged. Saving to the project directory
            // stays on only if it was on and the result does not ask to disable it. The directory
            // is replaced by the resolved one.
            AutosaveSettings updated = AutosaveSettings.Create(
                current.IsEnabled,
                current.PeriodMinutes,
                !backupDirectoryResolveResult.ShouldDisableSaveToProjectDirectory && current.SaveToProjectDirectory,
                backupDirectoryResolveResult.Directory);

            _settingsRepository.Store(settings.WithAutosaveSettings(updated));
        }
    }
}

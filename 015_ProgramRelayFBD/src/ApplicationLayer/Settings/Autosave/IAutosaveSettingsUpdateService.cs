/*
 * Declares Update, which takes application settings and a backup directory resolve result.
 */
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

public interface IAutosaveSettingsUpdateService
{
    void Update(
        ApplicationSettings settings,
        AutosaveBackupDirectoryResolveResult backupDirectoryResolveResult);
}

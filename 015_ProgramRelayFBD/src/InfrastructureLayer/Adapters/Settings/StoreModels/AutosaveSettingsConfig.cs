/*
 * Stored autosave options; new instances default to autosave on, every 5 minutes, into the project
 * directory, with an empty backup directory.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.StoreModels;

public sealed class AutosaveSettingsConfig
{
    public AutosaveSettingsConfig()
    {
        IsEnabled = true;
        PeriodMinutes = 5;
        SaveToProjectDirectory = true;
        BackupDirectory = string.Empty;
    }

    public bool IsEnabled { get; set; }

    public int PeriodMinutes { get; set; }

    public bool SaveToProjectDirectory { get; set; }

    public string BackupDirectory { get; set; }
}

/*
 * Declares Resolve, which turns project info and autosave settings into a directory resolve
 * result.
 */
namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

public interface IAutosaveBackupDirectoryService
{
    AutosaveBackupDirectoryResolveResult Resolve(
        AutosaveProjectInfo projectInfo,
        AutosaveSettings settings);
}

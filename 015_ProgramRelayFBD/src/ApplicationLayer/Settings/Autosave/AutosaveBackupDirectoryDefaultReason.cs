/*
 * Lists four reasons; None is zero and so is the default value, and the other three name
 * unavailable directories.
 */
namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    public enum AutosaveBackupDirectoryDefaultReason
    {
        None,

        CustomDirectoryUnavailable,

        ProjectDirectoryUnavailable,

        DefaultDirectoryUnavailable,
    }
}

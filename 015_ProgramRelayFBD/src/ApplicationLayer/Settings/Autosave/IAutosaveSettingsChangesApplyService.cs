/*
 * Declares one void call that receives both the previous and the current AutosaveSettings,
 * together with a project context and an IShowingMessage.
 */
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

public interface IAutosaveSettingsChangesApplyService
{
    void ApplyChangedSettings(
        AutosaveSettings previousSettings,
        AutosaveSettings settings,
        IProjectContext context,
        IShowingMessage showingMessage);
}

/*
 * Declares Apply of autosave settings with a project context and an IShowingMessage, and an
 * awaitable StopAsync.
 */
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

public interface IAutosaveTimerService
{
    void Apply(AutosaveSettings settings, IProjectContext context, IShowingMessage showingMessage);

    Task StopAsync();
}

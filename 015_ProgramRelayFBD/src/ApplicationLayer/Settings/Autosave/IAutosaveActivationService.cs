/*
 * Declares a synchronous ApplyCurrentSettings over a project context and an IShowingMessage, and
 * an awaitable StopAsync.
 */
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    public interface IAutosaveActivationService
    {
        void ApplyCurrentSettings(IProjectContext context, IShowingMessage showingMessage);

        Task StopAsync();
    }
}

/*
 * Declares one asynchronous action that takes a project context and an IShowingMessage.
 */
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

public interface IAutosaveAction
{
    Task ExecuteAsync(IProjectContext context, IShowingMessage showingMessage);
}

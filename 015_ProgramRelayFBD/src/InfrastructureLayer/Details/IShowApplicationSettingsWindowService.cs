/*
 * Shows the application settings dialog over an owner window and returns a nullable dialog result.
 */
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

namespace ProgramRelayFBD.InfrastructureLayer.Details;
public interface IShowApplicationSettingsWindowService
{
    bool? ShowDialog(IWin32Window owner, IProjectContext projectContext, IShowingMessage showingMessage);
}

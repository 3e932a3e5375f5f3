/*
 * Builds an application settings section for a project context, using a Windows Forms window as
 * owner.
 */
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.ViewModels;

namespace ProgramRelayFBD.InfrastructureLayer.Details;
public interface IApplicationSettingsSectionFactory
{
    IApplicationSettingsSection Create(IProjectContext projectContext, IWin32Window owner);
}

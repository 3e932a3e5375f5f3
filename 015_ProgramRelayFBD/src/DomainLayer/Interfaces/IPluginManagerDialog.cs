/*
 * Shows the plugin manager dialog and returns its bool result to the caller.
 */
namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IPluginManagerDialog
{
    bool ShowDialog();
}

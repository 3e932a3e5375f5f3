namespace ProgramRelayFBD.InfrastructureLayer.Details;

/// <summary>
/// The watch panel's manager that the main window takes from the composition root and keeps.
/// </summary>
public sealed class WatchPanelManager
{
}

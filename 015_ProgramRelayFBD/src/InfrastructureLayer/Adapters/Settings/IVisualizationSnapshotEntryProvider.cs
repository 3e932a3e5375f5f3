/*
 * Produces a snapshot entry for the visualization and takes no arguments.
 */
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;

public interface IVisualizationSnapshotEntryProvider
{
    ProjectSnapshotEntry GetEntry();
}

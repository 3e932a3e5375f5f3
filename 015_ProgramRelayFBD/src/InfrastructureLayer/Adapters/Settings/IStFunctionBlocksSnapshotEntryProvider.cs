/*
 * Produces a snapshot entry for ST function blocks and takes no arguments.
 */
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;

public interface IStFunctionBlocksSnapshotEntryProvider
{
    ProjectSnapshotEntry GetEntry();
}

/*
 * Produces a snapshot entry for ST functions and takes no arguments.
 */
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;

public interface IStFunctionsSnapshotEntryProvider
{
    ProjectSnapshotEntry GetEntry();
}

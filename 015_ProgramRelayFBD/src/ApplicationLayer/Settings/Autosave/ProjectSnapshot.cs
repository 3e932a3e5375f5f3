/*
 * Immutable holder of a project snapshot's four entries: project, ST functions, ST function blocks
 * and visualization. The constructor rejects any null entry with ArgumentNullException, so every
 * property is non-null once built.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    public sealed class ProjectSnapshot
    {
        public ProjectSnapshotEntry ProjectEntry { get; }
        public ProjectSnapshotEntry StFunctionsEntry { get; }
        public ProjectSnapshotEntry StFunctionBlocksEntry { get; }
        public ProjectSnapshotEntry VisualizationEntry { get; }

        public ProjectSnapshot(
            ProjectSnapshotEntry projectEntry,
            ProjectSnapshotEntry stFunctionsEntry,
            ProjectSnapshotEntry stFunctionBlocksEntry,
            ProjectSnapshotEntry visualizationEntry)
        {
            ProjectEntry = projectEntry ?? throw new ArgumentNullException(nameof(projectEntry));
            StFunctionsEntry = stFunctionsEntry ?? throw new ArgumentNullException(nameof(stFunctionsEntry));
            StFunctionBlocksEntry = stFunctionBlocksEntry ?? throw new ArgumentNullException(nameof(stFunctionBlocksEntry));
            VisualizationEntry = visualizationEntry ?? throw new ArgumentNullException(nameof(visualizationEntry));
        }
    }
}

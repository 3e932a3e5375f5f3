/*
 * Assembles a full autosave snapshot from four entry providers. The project entry comes first,
 * followed by the ST functions, ST function blocks and visualization entries.
 */
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using System;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings
{
    public sealed class ProjectSnapshotProviderService : IProjectSnapshotProviderService
    {
        private readonly IProjectSnapshotEntryProvider _projectSnapshotEntryProvider;
        private readonly IStFunctionsSnapshotEntryProvider _stFunctionsSnapshotEntryProvider;
        private readonly IStFunctionBlocksSnapshotEntryProvider _stFunctionBlocksSnapshotEntryProvider;
        private readonly IVisualizationSnapshotEntryProvider _visualizationSnapshotEntryProvider;

        public ProjectSnapshotProviderService(
            IProjectSnapshotEntryProvider projectSnapshotEntryProvider,
            IStFunctionsSnapshotEntryProvider stFunctionsSnapshotEntryProvider,
            IStFunctionBlocksSnapshotEntryProvider stFunctionBlocksSnapshotEntryProvider,
            IVisualizationSnapshotEntryProvider visualizationSnapshotEntryProvider)
        {
            _projectSnapshotEntryProvider = projectSnapshotEntryProvider ?? throw new ArgumentNullException(nameof(projectSnapshotEntryProvider));
            _stFunctionsSnapshotEntryProvider = stFunctionsSnapshotEntryProvider ?? throw new ArgumentNullException(nameof(stFunctionsSnapshotEntryProvider));
            _stFunctionBlocksSnapshotEntryProvider = stFunctionBlocksSnapshotEntryProvider ?? throw new ArgumentNullException(nameof(stFunctionBlocksSnapshotEntryProvider));
            _visualizationSnapshotEntryProvider = visualizationSnapshotEntryProvider ?? throw new ArgumentNullException(nameof(visualizationSnapshotEntryProvider));
        }

        /// <summary>
        /// The project entry decides whether a snapshot exists at all. If it is empty, null is
        /// returned and the other three providers are never called. Only the project entry is
        /// awaited. Because of ConfigureAwait(false), the three remaining GetEntry calls may run on
        /// a thread-pool thread rather than the caller's context. Their own emptiness does not
        /// cancel the snapshot, so empty ST or visualization entries are still included.
        /// </summary>
        public async Task<ProjectSnapshot?> GetSnapshotAsync(AutosaveProjectInfo projectInfo)
        {
            if (projectInfo == null)
                throw new ArgumentNullException(nameof(projectInfo));

            var projectEntry = await _projectSnapshotEntryProvider
                .GetEntryAsync(projectInfo)
                .ConfigureAwait(false);

            if (projectEntry.IsEmpty)
                return null;

            return new ProjectSnapshot(
                projectEntry,
                _stFunctionsSnapshotEntryProvider.GetEntry(),
                _stFunctionBlocksSnapshotEntryProvider.GetEntry(),
                _visualizationSnapshotEntryProvider.GetEntry());
        }
    }
}

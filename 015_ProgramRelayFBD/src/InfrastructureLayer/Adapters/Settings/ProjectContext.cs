/*
 * Puts two services behind IProjectContext. Project identity comes from IProjectInfoProvider and
 * snapshots from IProjectSnapshotProviderService, and each call is passed straight through.
 */
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using System;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings
{
    public sealed class ProjectContext : IProjectContext
    {
        private readonly IProjectInfoProvider _projectInfoProvider;
        private readonly IProjectSnapshotProviderService _projectSnapshotProviderService;

        public ProjectContext(
            IProjectInfoProvider projectInfoProvider,
            IProjectSnapshotProviderService projectSnapshotProviderService)
        {
            // Both dependencies are required; a null one throws ArgumentNullException at
            // construction, not at first use.
            _projectInfoProvider = projectInfoProvider ?? throw new ArgumentNullException(nameof(projectInfoProvider));
            _projectSnapshotProviderService = projectSnapshotProviderService ?? throw new ArgumentNullException(nameof(projectSnapshotProviderService));
        }

        public AutosaveProjectInfo? GetProjectInfo()
        {
            return _projectInfoProvider.GetProjectInfo();
        }

        public Task<ProjectSnapshot?> GetSnapshotAsync(AutosaveProjectInfo projectInfo)
        {
            return _projectSnapshotProviderService.GetSnapshotAsync(projectInfo);
        }
    }
}

/*
 * Builds, asynchronously, a snapshot entry of the loaded project from its autosave project info.
 */
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;

public interface IProjectSnapshotEntryProvider
{
    /// <summary>
    /// Получает снимок загруженного проекта
    /// </summary>
    Task<ProjectSnapshotEntry> GetEntryAsync(AutosaveProjectInfo projectInfo);
}

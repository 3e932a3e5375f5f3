using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    /// <summary>
    /// Получает снимок состояния проекта.
    /// </summary>
    public interface IProjectSnapshotProviderService
    {
        /// <summary>
        /// Получает снимок состояния проекта.
        /// </summary>
        /// <param name="projectInfo">Информация о проекте.</param>
        /// <returns>Снимок состояния проекта.</returns>
        Task<ProjectSnapshot> GetSnapshotAsync(AutosaveProjectInfo projectInfo);
    }
}

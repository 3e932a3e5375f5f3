using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    /// <summary>
    /// Предоставляет доступ к информации о проекте в которой
    /// разработчик работает в данный момент.
    /// </summary>
    public interface IProjectContext
    {
        /// <summary>
        /// Возвращает информацию о проекте.
        /// </summary>
        AutosaveProjectInfo GetProjectInfo();

        /// <summary>
        /// Получает снимок состояния проекта.
        /// </summary>
        /// <param name="projectInfo">Информация о проекте.</param>
        /// <returns>Снимок состояния проекта.</returns>
        Task<ProjectSnapshot> GetSnapshotAsync(AutosaveProjectInfo projectInfo);
    }
}

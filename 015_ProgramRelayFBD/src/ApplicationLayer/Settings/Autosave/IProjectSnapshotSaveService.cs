using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    /// <summary>
    /// Сохраняет снимок состояния проекта.
    /// </summary>
    public interface IProjectSnapshotSaveService
    {
        /// <summary>
        /// Сохраняет снимок состояния проекта в файл.
        /// </summary>
        /// <param name="targetFilePath">Имя файла для записи.</param>
        /// <param name="projectSnapshot">Снимок проекта.</param>
        Task SaveAsync(string targetFilePath, ProjectSnapshot projectSnapshot);
    }
}

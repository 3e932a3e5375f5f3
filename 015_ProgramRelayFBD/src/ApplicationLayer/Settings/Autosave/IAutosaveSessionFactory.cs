namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

/// <summary>
/// Builds the session for a given directory and project.
/// </summary>
public interface IAutosaveSessionFactory
{
    /// <summary>
    /// Создаёт сессию автосохранения для запуска в приложении.
    /// </summary>
    /// <param name="directory">
    /// Папка для резервных копий.
    /// </param>
    /// <param name="projectInfo">
    /// Информация о проекте.
    /// </param>
    /// <returns>
    /// Сессия автосохранения.
    /// </returns>
    AutosaveSession Create(string directory, AutosaveProjectInfo projectInfo);
}

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

/// <summary>
/// Builds the key that identifies a session by directory and project.
/// </summary>
public interface IAutosaveSessionKeyFactory
{
    /// <summary>
    /// Создаёт ключ автосессии для папки и информации о проекте.
    /// </summary>
    /// <param name="directory">
    /// Папка автосохранения.
    /// </param>
    /// <param name="projectInfo">
    /// Информация о проекте.
    /// </param>
    /// <returns>
    /// Ключ автосессии.
    /// </returns>
    AutosaveSessionKey Create(string directory, AutosaveProjectInfo projectInfo);
}

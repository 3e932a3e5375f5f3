namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

/// <summary>
/// Сервис для создания папки
/// </summary>
public interface ICreateDirectoryIfNeeded
{
    /// <summary>
    /// Создать новую папку
    /// </summary>
    /// <param name="directory">путь к новой папке</param>
    void Create(string directory);
}

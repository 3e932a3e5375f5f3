namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;

/// <summary>
/// Сервис для открытия диалога выбора каталога
/// </summary>
public interface ISelectDirectoryDialogService
{
    /// <summary>
    /// Открывает окно выбора каталога, перемещает фокус на выбранный до этого каталог  
    /// </summary>
    /// <param name="selectedPath">Ранее выбранный каталог</param>
    /// <returns>Выбранный путь к каталогу</returns>
    public string SelectDirectory(string selectedPath);
}

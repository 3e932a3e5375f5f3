namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

using Jalmenex.ExternalInterfaces;

/// <summary>
/// Представляет интерфейс сервиса, позволяющего загружать модуль визуализации по имени сборки.
/// </summary>
public interface ILoadVisualizationModuleService
{
    /// <summary>
    /// Загружает модуль визуализации с заданным именем из заданного файла.
    /// </summary>
    /// <param name="fileName">Полный путь к файлу сборки.</param>
    /// <param name="nameClass">Имя класса модуля визуализации.</param>
    /// <returns>Загруженный модуль визуализации.</returns>
    IModuleVisualization LoadVisualizationModule(string fileName, string nameClass);
}

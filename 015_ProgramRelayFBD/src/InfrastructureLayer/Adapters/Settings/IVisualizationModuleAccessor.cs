using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;

/// <summary>
/// Объект предоставляющий доступ к загружен модуль визуализации или к модулю визуализации по умолчанию
/// </summary>
public interface IVisualizationModuleAccessor
{
    /// <summary>
    /// Возвращает ранее загруженный модуль визуализации или визуализацию по умолчанию
    /// </summary>
    public IModuleVisualization GetCurrentOrDefault();
}

using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;

/// <summary>
/// Сериализатор данных в файл
/// </summary>
public interface IApplicationSettingsDataSerializer
{
    /// <summary>
    /// Загружает данные конфигурации
    /// </summary>
    ApplicationSettingsConfig Load();
    /// <summary>
    /// Сохраняет данные конфигурации
    /// </summary>
    void Store(ApplicationSettingsConfig applicationSettingsConfig);
}

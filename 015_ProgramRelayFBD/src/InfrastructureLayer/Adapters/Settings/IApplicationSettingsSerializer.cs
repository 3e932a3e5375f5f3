using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;

/// <summary>
/// Settings serializer: Deserialize reads through the data serializer, GetStoreModels yields data
/// to persist.
/// </summary>
public interface IApplicationSettingsSerializer
{
    /// <summary>
    /// Десериализует данные
    /// </summary>
    void Deserialize(IApplicationSettingsDataSerializer serializer);

    /// <summary>
    /// Возвращает данные для персистенции
    /// </summary>
    ApplicationSettingsConfig GetStoreModels();
}

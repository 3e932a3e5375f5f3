using Jalmenex.ExternalInterfaces;
using Jalmenex.General.OnlineDescriptions;

namespace ProgramRelayFBD.DomainLayer.OnlineResources;

/// <summary>
/// Интерфейс репозитория метаданных компонентов модулей устройства
/// </summary>
public interface IComponentMetaDataRepository
{
    /// <summary>
    /// Сохранить в репозитории
    /// </summary>
    /// <param name="metaData">сохраняемая сущность</param>
    void Store(ComponentMetaDataBase metaData);

    /// <summary>
    /// Удалить из репозитория
    /// </summary>
    /// <param name="metaData">удаляемая сущность</param>
    void Remove(ComponentMetaDataBase metaData);

    /// <summary>
    /// Очистить репозиторий
    /// </summary>
    void Clear();

    /// <summary>
    /// Check with this before LoadByOnlineComponent.
    /// </summary>
    bool ContainsByOnlineComponent(ComponentManagerOnlineEntity onlineComponent);

    ComponentMetaDataBase LoadByOnlineComponent(ComponentManagerOnlineEntity onlineComponent);
}

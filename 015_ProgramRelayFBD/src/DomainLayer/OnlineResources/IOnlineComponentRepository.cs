using Jalmenex.ExternalInterfaces;
using Jalmenex.General.OnlineDescriptions;

namespace ProgramRelayFBD.DomainLayer.OnlineResources;

/// <summary>
/// Интерфейс репозитория информации о из версиях с устройства
/// </summary>
public interface IOnlineComponentRepository
{
    /// <summary>
    /// Сохранить в репозиторий
    /// </summary>
    /// <param name="onlineComponent">сущность, которая хранится в репозитории</param>
    void Store(ComponentManagerOnlineEntity onlineComponent);
    
    /// <summary>
    /// Очистить репозиторий
    /// </summary>
    void Clear();

    /// <summary>
    /// Check with this before LoadByMetaData.
    /// </summary>
    bool ContainsByMetaData(ComponentMetaDataBase metaData);

    ComponentManagerOnlineEntity LoadByMetaData(ComponentMetaDataBase metaData);
}

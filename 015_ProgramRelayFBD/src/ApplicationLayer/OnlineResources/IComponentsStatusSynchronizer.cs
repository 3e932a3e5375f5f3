/*
 * Status observation for online entities and for local component metadata, an unsubscribe that
 * exists only for metadata, and a parameterless Clear.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.OnlineDescriptions;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public interface IComponentsStatusSynchronizer
{
    void ObserveStatus(ComponentManagerOnlineEntity entity);
    void ObserveStatus(ComponentMetaDataBase component);
    void Unsubscribe(ComponentMetaDataBase component);
    void Clear();
}

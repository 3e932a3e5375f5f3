using System;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.OnlineDescriptions;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

/// <summary>
/// The metadata of a downloaded component agree with the entry of the online base that it was
/// downloaded for: the same component and the same modification of it.
/// </summary>
public sealed class ComponentMetadataConsistencySpecification : ISpecification<ComponentMetaDataBase>
{
    private readonly ComponentManagerOnlineEntity _onlineComponent;

    public ComponentMetadataConsistencySpecification(ComponentManagerOnlineEntity onlineComponent)
    {
        _onlineComponent = onlineComponent ?? throw new ArgumentNullException(nameof(onlineComponent));
    }

    public bool IsSatisfied(ComponentMetaDataBase metaData)
    {
        return _onlineComponent.UniqueId == metaData.UniqueId && _onlineComponent.ModificationId == metaData.ModificationId;
    }
}

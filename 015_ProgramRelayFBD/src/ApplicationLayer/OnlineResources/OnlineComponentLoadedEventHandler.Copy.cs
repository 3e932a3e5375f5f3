/*
 * Handles the event raised when an online component's data has been loaded. It registers the
 * component with the local library presenter, tags it with its group name and sets whether it is
 * in the project. It then asks the presenter to initialize it. ShowComponentManagerService
 * registers this handler only while the manager is being shown.
 */
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.OnlineResources.Events;
using ProgramRelayFBD.DomainLayer.OnlineResources.ST;
using Resources = ProgramRelayFBD.Properties.Resources;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public class OnlineComponentLoadedEventHandler :
    IDomainEventHandler<OnlineComponentLoadedEvent>
{
    private readonly IComponentLocalLibraryPresenter _presenter;
    private readonly ISpecification<ComponentMetaDataBase> _componentExistsSpecification;

    public OnlineComponentLoadedEventHandler(
        IComponentLocalLibraryPresenter presenter,
        ISpecification<ComponentMetaDataBase> componentExistsSpecification)
    {
        _presenter = presenter;
        _componentExistsSpecification = componentExistsSpecification;
    }

    public void Handle(OnlineComponentLoadedEvent @event)
    {
        // The component is added to the presenter's dictionary, and its tag and project state are
        // set, before InitializeComponent is called.
        AddComponentToDictionary(@event.ComponentMetaData, @event.MinRequiredVersion, @event.ComponentFileName);
        AddTagToComponent(@event.ComponentMetaData);
        SetComponentProjectStatus(@event.ComponentMetaData);
        InitializeComponent(@event.ComponentMetaData);
    }

    private void AddComponentToDictionary(ComponentMetaDataBase metaData, string minRequiredVersion, string componentFileName)
    {
        _presenter.AddComponentToDictionary(metaData, minRequiredVersion, componentFileName);
    }

    private static void AddTagToComponent(ComponentMetaDataBase metaData)
    {
        // A null or empty group name gets the group-missing resource text instead, so the
        // component always receives a group tag.
        metaData.Tags.Add(string.IsNullOrEmpty(metaData.GroupName) ? Resources.ComponentGroupMissing : metaData.GroupName);
    }

    private void SetComponentProjectStatus(ComponentMetaDataBase metaData)
    {
        metaData.InProjectState = _componentExistsSpecification.IsSatisfied(metaData);
    }

    private void InitializeComponent(ComponentMetaDataBase metaData)
    {
        _presenter.InitializeComponent(metaData);
    }
}

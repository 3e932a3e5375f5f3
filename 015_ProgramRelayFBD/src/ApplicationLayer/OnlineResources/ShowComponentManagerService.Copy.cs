/*
 * Shows the component manager with a handler for OnlineComponentLoadedEvent registered. The local
 * library is initialized, online component info is loaded, the view is shown and the status
 * synchronizer is cleared, in that order.
 */
using System;
using System.Threading.Tasks;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.OnlineResources.Events;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public class ShowComponentManagerService
{
    private readonly IComponentsStatusSynchronizer _componentsStatusSynchronizer;

    public ShowComponentManagerService(IComponentsStatusSynchronizer componentsStatusSynchronizer)
    {
        _componentsStatusSynchronizer = componentsStatusSynchronizer;
    }

    public async Task Show(
        IComponentLocalLibraryPresenter localLibraryPresenter,
        IOnlineComponentManagerPresenter onlineLibraryPresenter,
        IComponentManagerAdapter componentManager,
        IDomainEventHandler<OnlineComponentLoadedEvent> componentLoadedEventHandler)
    {
        // The registration spans every step below; the finally block disposes the remover, so the
        // handler is removed even if a step throws.
        DomainEvents.DomainEventRegistrationRemover remover = DomainEvents.RegisterHandler<OnlineComponentLoadedEvent>(componentLoadedEventHandler.Handle);
        try
        {
            await localLibraryPresenter.InitializeLocalLibrary();

            onlineLibraryPresenter.LoadOnlineComponentsInfo();

            componentManager.ShowView();

            _componentsStatusSynchronizer.Clear();
        }
        finally
        {
            ((IDisposable)remover)?.Dispose();
        }
    }
}

/*
 * Loads several online component entities asynchronously, with the online presenter supplied on
 * each call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalmenex.General.OnlineDescriptions;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public interface ILoadOnlineComponentsToLocalLibraryService
{
    Task LoadComponents(IEnumerable<ComponentManagerOnlineEntity> onlineComponents, IOnlineComponentManagerPresenter presenter);
}

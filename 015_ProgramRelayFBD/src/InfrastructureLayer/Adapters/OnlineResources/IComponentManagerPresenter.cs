/*
 * Declares one asynchronous operation that takes online component entities to load into the local
 * library.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

public interface IComponentManagerPresenter
{
    Task LoadOnlineComponentsToLocalLibrary(IEnumerable<Jalmenex.General.OnlineDescriptions.ComponentManagerOnlineEntity> onlineComponents);    
}

/*
 * Exports a list of components to a destination asynchronously, with the library presenter
 * supplied on each call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public interface IExportComponentsFromLocalLibraryService
{
    Task Export(List<ComponentMetaDataBase> components, string destination, IComponentLocalLibraryPresenter presenter);
}

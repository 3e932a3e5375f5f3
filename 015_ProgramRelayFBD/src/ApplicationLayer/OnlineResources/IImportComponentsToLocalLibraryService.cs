/*
 * Imports named files asynchronously through the library presenter and returns OldFormatFilesData.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public interface IImportComponentsToLocalLibraryService
{
    Task<OldFormatFilesData> Import(IList<string> fileNames, IComponentLocalLibraryPresenter libraryPresenter);
}

/*
 * Initializes asynchronously through the library presenter and returns OldFormatFilesData, as the
 * import service does.
 */
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public interface IInitializeLocalLibraryService
{
    Task<OldFormatFilesData> Initialize(IComponentLocalLibraryPresenter libraryPresenter);
}

/*
 * Fills the local library at startup. Components are loaded through the component loader, and
 * every load error is logged to the presenter. An OnlineComponentLoadedEvent is then raised for
 * each component the presenter does not already hold. Old-format macro and device file names are
 * not handled here; they are returned to the caller.
 */
using Jalmenex.DeviceTemplates.DomainLayer;
using Jalmenex.ExternalInterfaces;
using DomainTemplates;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.OnlineResources.Events;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.Importing;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

internal class InitializeLocalLibraryService : IInitializeLocalLibraryService
{
    private readonly IComponentLoader _componentLoader;

    public InitializeLocalLibraryService(IComponentLoader componentLoader)
    {
        _componentLoader = componentLoader;
    }

    public async Task<OldFormatFilesData> Initialize(IComponentLocalLibraryPresenter libraryPresenter)
    {
        var loaded = await _componentLoader.Load();

        // Errors are logged before any component events are raised.
        ShowErrorMessages(libraryPresenter, loaded.Errors);
        NotifyComponentsLoaded(libraryPresenter, loaded.MetaDataFiles, loaded.MinRequiredVersionFileData);

        return new OldFormatFilesData(loaded.OldMacroFileNames, loaded.OldDeviceFileNames);
    }

    private static void ShowErrorMessages(IComponentLocalLibraryPresenter libraryPresenter,
        IEnumerable<string> errors)
    {
        foreach (var error in errors)
        {
            libraryPresenter.AddErrorToLog(error);
        }
    }

    private static void NotifyComponentsLoaded(IComponentLocalLibraryPresenter libraryPresenter,
        IEnumerable<MetaDataFile> metaDataFiles, IEnumerable<MinRequiredVersionFileData> minRequiredVersionFileData)
    {
        var minRequiredVersions = minRequiredVersionFileData.ToList();
        // Components are announced in name order, skipping those the presenter reports as already
        // existing locally.
        foreach (var file in metaDataFiles.OrderBy(item => item.MetaData.Name).Where(item =>
                     IsComponentNotInLibrary(libraryPresenter, item.MetaData)))
        {
            // The version entry is matched on UniquenessAttribute. With no match the event carries
            // an empty string, and with several matches the first one wins.
            var minRequiredVersionForComponent =
                minRequiredVersions.FirstOrDefault(item => item.UniquenessAttribute == file.MetaData.UniquenessAttribute);
            var minRequiredVersion = minRequiredVersionForComponent != null
                ? minRequiredVersionForComponent.MinRequiredVersion
                : string.Empty;

            DomainEvents.Raise(new OnlineComponentLoadedEvent(file.MetaData,
                file.ComponentFileName, minRequiredVersion));
        }
    }

    private static bool IsComponentNotInLibrary(IComponentLocalLibraryPresenter libraryPresenter,
        ComponentMetaDataBase metaData)
    {
        return !libraryPresenter.IsLocalFileExist(LocalLibraryComponentData.FromMetaData(metaData));
    }
}

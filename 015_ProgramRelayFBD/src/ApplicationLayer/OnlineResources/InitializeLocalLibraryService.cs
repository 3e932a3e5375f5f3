/*
 * Builds the local library view when it is initialized. The component loader reads what is
 * available, and every loader error goes to the presenter's log. Each loaded component that has no
 * local file yet is announced through an OnlineComponentLoadedEvent, in name order. Old-format
 * macro and device file names are passed back to the caller in an OldFormatFilesData.
 */
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;
using ProgramRelayFBD.DomainLayer.OnlineResources.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    internal class InitializeLocalLibraryService : IInitializeLocalLibraryService
    {
        private readonly IComponentLoader _componentLoader;

        public InitializeLocalLibraryService(IComponentLoader componentLoader)
        {
            _componentLoader = componentLoader;
        }

        public async Task<OldFormatFilesData> Initialize(IComponentLocalLibraryPresenter libraryPresenter)
        {
            var loadedResult = await _componentLoader.Load();

            ShowErrorMessages(libraryPresenter, loadedResult.Errors);

            NotifyComponentsLoaded(libraryPresenter, loadedResult.MetaDataFiles, loadedResult.MinRequiredVersionFileData);

            return new OldFormatFilesData(loadedResult.OldMacroFileNames, loadedResult.OldDeviceFileNames);
        }

        private static void ShowErrorMessages(IComponentLocalLibraryPresenter libraryPresenter, IEnumerable<string> errors)
        {
            foreach (var error in errors)
                libraryPresenter.AddErrorToLog(error);
        }

        private static void NotifyComponentsLoaded(IComponentLocalLibraryPresenter libraryPresenter, IEnumerable<MetaDataFile> metaDataFiles, IEnumerable<MinRequiredVersionFileData> minRequiredVersionFileData)
        {
            // The list is materialized once because it is searched again for every announced
            // component.
            var minRequiredVersionFileDataList = minRequiredVersionFileData.ToList();

            // Components are ordered by name before filtering, so the events are raised in
            // alphabetical order. Components the presenter already finds as local files are
            // skipped.
            foreach (var file in metaDataFiles.OrderBy(item => item.MetaData.Name).Where(item => IsComponentNotInLibrary(libraryPresenter, item.MetaData)))
            {
                // The version entry is matched by UniquenessAttribute, taking the first match. A
                // component with no entry gets an empty string as its minimum version.
                var minRequiredVersionData = minRequiredVersionFileDataList.FirstOrDefault(item => item.UniquenessAttribute == file.MetaData.UniquenessAttribute);
                var minRequiredVersion = minRequiredVersionData != null ? minRequiredVersionData.MinRequiredVersion : string.Empty;

                DomainEvents.Raise(new OnlineComponentLoadedEvent(file.MetaData, file.ComponentFileName, minRequiredVersion));
            }
        }

        private static bool IsComponentNotInLibrary(IComponentLocalLibraryPresenter libraryPresenter, ComponentMetaDataBase metaData) =>
            !libraryPresenter.IsLocalFileExist(LocalLibraryComponentData.FromMetaData(metaData));
    }
}

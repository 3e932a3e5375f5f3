/*
 * Imports component files into the local library folder. The loader reads the given files and its
 * errors are written to the log. Components whose file the presenter already finds in the library
 * are skipped, and the rest are copied. One domain event is then raised per copied component, in
 * name order, with its minimum required version. Old-format macro and device files are copied
 * without any library check, and their new names are returned.
 */
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;
using ProgramRelayFBD.DomainLayer.OnlineResources.Events;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    public class ImportComponentsToLocalLibraryService: IImportComponentsToLocalLibraryService
    {
        /// <summary>
        /// Static readonly, so the path is read once when the type is initialized; a later change
        /// of Brand.Current is not seen.
        /// </summary>
        private static readonly string LibraryPath = Brand.Current.LibraryComponentAdress;
        private readonly IComponentLoader _componentLoader;
        private readonly ICopyFileService _copyFileService;

        public ImportComponentsToLocalLibraryService(IComponentLoader componentLoader, ICopyFileService copyFileService)
        {
            _componentLoader = componentLoader;
            _copyFileService = copyFileService;
        }

        /// <summary>
        /// There is no error handling here: a failed copy ends the import, and any events already
        /// raised stay raised.
        /// </summary>
        public async Task<OldFormatFilesData> Import(IList<string> fileNames, IComponentLocalLibraryPresenter libraryPresenter)
        {
            var loadResult = await _componentLoader.LoadByFileNames(fileNames);
            ShowErrorMessages(libraryPresenter, loadResult.Errors);

            var newComponents = SelectNewComponents(loadResult.MetaDataFiles, libraryPresenter);
            var copiedFilesData = await CopyFilesToLocalLibrary(newComponents);

            // Events are raised only after every new file is copied and carry the names of the
            // copies in the library, not the source names.
            NotifyComponentsLoaded(copiedFilesData, loadResult.MinRequiredVersionFileData);
            var copiedOldMacros = await CopyOldFilesToLocalLibrary(loadResult.OldMacroFileNames);
            var copiedOldDevices = await CopyOldFilesToLocalLibrary(loadResult.OldDeviceFileNames);

            return new OldFormatFilesData(copiedOldMacros, copiedOldDevices);
        }

        private static void ShowErrorMessages(IComponentLocalLibraryPresenter libraryPresenter, IEnumerable<string> errors)
        {
            foreach (var error in errors)
            {
                libraryPresenter.AddErrorToLog(error);
            }
        }

        private static List<MetaDataFile> SelectNewComponents(IEnumerable<MetaDataFile> metaDataFiles,
            IComponentLocalLibraryPresenter libraryPresenter)
        {
            // Whether a component already exists is decided by the presenter, which looks for its
            // local file.
            return metaDataFiles.Where(item => IsComponentNotInLibrary(item.MetaData, libraryPresenter)).ToList();
        }

        private static bool IsComponentNotInLibrary(ComponentMetaDataBase metaData, IComponentLocalLibraryPresenter libraryPresenter)
        {
            return !libraryPresenter.IsLocalFileExist(LocalLibraryComponentData.FromMetaData(metaData));
        }

        private static void NotifyComponentsLoaded(IEnumerable<MetaDataFile> metaDataFiles,
            IEnumerable<MinRequiredVersionFileData> minRequiredVersionFileData)
        {
            // Materialized once because it is searched again for every loaded file.
            var fileDataCollection = minRequiredVersionFileData.ToList();
            foreach (var file in metaDataFiles.OrderBy(item => item.MetaData.Name))
            {
                // The first entry with the same UniquenessAttribute wins. If there is none, the
                // event gets an empty string as its version, for example for a component missing
                // from the loader's version data.
                var fileData = fileDataCollection.FirstOrDefault(item => item.UniquenessAttribute == file.MetaData.UniquenessAttribute);
                var minRequiredVersion = fileData != null ? fileData.MinRequiredVersion : string.Empty;
                DomainEvents.Raise(new OnlineComponentLoadedEvent(
                        file.MetaData,
                        file.ComponentFileName,
                        minRequiredVersion
                ));
            }
        }

        private async Task<List<MetaDataFile>> CopyFilesToLocalLibrary(List<MetaDataFile> metaDataFiles)
        {
            var copiedFilesData = new List<MetaDataFile>();
            foreach (var metaDataFile in metaDataFiles)
            {
                var copiedFileName = await _copyFileService.CopyFileToPathAsync(metaDataFile.ComponentFileName, LibraryPath);
                // Keeps the metadata but swaps in the copy's file name, so later steps point at
                // the library copy.
                copiedFilesData.Add(new MetaDataFile(metaDataFile.MetaData, copiedFileName));
            }

            return copiedFilesData;
        }

        private async Task<List<string>> CopyOldFilesToLocalLibrary(IEnumerable<string> oldFiles)
        {
            var copiedFiles = new List<string>();
            foreach (var file in oldFiles)
            {
                // Old-format files are copied even when a file of that name is already in the
                // library.
                var copiedFileData = await _copyFileService.CopyFileToPathAsync(file, LibraryPath);
                copiedFiles.Add(copiedFileData);
            }

            return copiedFiles;
        }
    }
}

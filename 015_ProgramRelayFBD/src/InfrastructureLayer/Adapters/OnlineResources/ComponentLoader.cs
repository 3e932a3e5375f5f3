/*
 * Gathers component files either from the library folder or from a caller-supplied list, sorts
 * them by extension into five component kinds, and reads each zipped file's metadata and optional
 * minimum-required-version entry into a LoadedResult. Load and LoadByFileNames differ only in how
 * names are picked for a search pattern and which error template is used, and both go through
 * LoadFiles. LoadFiles first ensures the library directory exists, then runs one TryLoadComponents
 * per kind concurrently, all writing into the same lists. A file that throws becomes an error
 * message instead of stopping the load.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public class ComponentLoader : IComponentLoader
    {
        /// <summary>
        /// Read once per type, and used both for the directory-creation attempt and for the folder
        /// search in Load.
        /// </summary>
        private static readonly string LibraryPath = Brand.Current.LibraryComponentAdress;
        private static readonly string LibraryFileErrorMessage = global::ProgramRelayFBD.Properties.Resources.LibraryFileError;
        private static readonly string ImportFileErrorMessage = global::ProgramRelayFBD.Properties.Resources.LibraryImportCopyException;
        private readonly OldComponentFileNameConverter _oldComponentFileNameConverter;
        private readonly IReadFromFileService _readFromFileService;
        private readonly IMetaDataReader _metaDataReadersChain;
        private readonly ICreateDirectoryIfNeeded _createDirectoryIfNeeded;
        private readonly IGetFileNamesByPattern _fileNamesByPattern;
        
        public ComponentLoader(IReadFromFileService readFromFileService, IMetaDataReader metaDataReadersChain, ICreateDirectoryIfNeeded createDirectoryIfNeeded, IGetFileNamesByPattern fileNamesByPattern)
        {
            _readFromFileService = readFromFileService;
            _metaDataReadersChain = metaDataReadersChain;
            _oldComponentFileNameConverter = new OldComponentFileNameConverter();
            _createDirectoryIfNeeded = createDirectoryIfNeeded;
            _fileNamesByPattern = fileNamesByPattern;
        }

        public Task<LoadedResult> Load()
        {
            return LoadFiles(GetFileNamesFromLibraryFolderByPattern, LibraryFileErrorMessage);
        }

        public Task<LoadedResult> LoadByFileNames(IList<string> fileNames)
        {
            // Imports filter the given names instead of scanning the folder, and report failures
            // with the import error template.
            return LoadFiles(pattern => GetFileNamesByPattern(pattern, fileNames), ImportFileErrorMessage);
        }

        private async Task<LoadedResult> LoadFiles(Func<string, IList<string>> getFileNames, string errorMessageTemplate)
        {
            var metaDataFiles = new List<MetaDataFile>();
            var minRequiredVersionFileData = new List<MinRequiredVersionFileData>();
            var errors = new List<string>();
            var oldMacroFiles = new List<string>();
            var oldDeviceFiles = new List<string>();

            // A permission failure here is recorded as an error and loading still continues.
            CreateLibraryDirectoryIfNeeded(errors);

            // Only macros collect both old files and minimum versions. Devices collect old files
            // but no versions, and the other three kinds collect versions but silently drop files
            // lacking metadata.
            await Task.WhenAll(
                TryLoadComponents(getFileNames("*.tpl*"), ComponentTypesEnum.Macros, metaDataFiles, errors, errorMessageTemplate,
                    oldMacroFiles, minRequiredVersionFileData),
                TryLoadComponents(getFileNames("*.dvtp*"), ComponentTypesEnum.Device, metaDataFiles, errors, errorMessageTemplate,
                    oldDeviceFiles),
                TryLoadComponents(getFileNames("*.fst"), ComponentTypesEnum.ControlElement, metaDataFiles, errors, errorMessageTemplate,
                    null, minRequiredVersionFileData),
                TryLoadComponents(getFileNames("*.fbst"), ComponentTypesEnum.HMI, metaDataFiles, errors, errorMessageTemplate, null,
                    minRequiredVersionFileData),
                TryLoadComponents(getFileNames("*.style"), ComponentTypesEnum.Style, metaDataFiles, errors, errorMessageTemplate,
                    null, minRequiredVersionFileData));

            return new LoadedResult(metaDataFiles, oldMacroFiles, oldDeviceFiles, errors, minRequiredVersionFileData);
        }

        private IList<string> GetFileNamesByPattern(string searchPattern, IList<string> fileNames)
        {
            // Example: "*.tpl*" becomes ".tpl", so "a.tpl" and "a.tplx" both match because the
            // extension only has to contain it. Names the converter treats as old components are
            // excluded.
            var trimmedPattern = searchPattern.Replace("*", string.Empty);
            
            return fileNames
                .Where(item => Path.GetExtension(item).Contains(trimmedPattern))
                .Where(item => !_oldComponentFileNameConverter.IsOldComponent(item))
                .ToList();
        }
        
        private IList<string> GetFileNamesFromLibraryFolderByPattern(string searchPattern)
        {
            // Applies the same old-component exclusion as for imported names, so both entry points
            // skip those files.
            return _fileNamesByPattern.GetFileNamesFromDirectory(LibraryPath, searchPattern)
                .Where(item => !_oldComponentFileNameConverter.IsOldComponent(item))
                .ToList();
        }

        /// <summary>
        /// Files within one kind are processed one after another. Each file yields a metadata
        /// entry, an old-version entry, an error, or nothing when the matching optional collection
        /// is null.
        /// </summary>
        private async Task TryLoadComponents(IList<string> fileNames, ComponentTypesEnum componentType,
            ICollection<MetaDataFile> metaDataFiles, ICollection<string> errors, string errorMessageTemplate,
            ICollection<string> oldVersionFiles = null, ICollection<MinRequiredVersionFileData> minRequiredVersionFileData = null)
        {
            foreach (var componentFile in fileNames)
            {
                try
                {
                    if (IsComponentWithMetaData(componentFile))
                    {
                        var metadata = await LoadComponentMetaData(componentFile, componentType);
                        metaDataFiles.Add(new MetaDataFile(metadata, componentFile));
                        // The version is keyed by the metadata's UniquenessAttribute, so metadata
                        // has to be read first. For devices the version is still read, but it is
                        // not recorded because no collection is passed.
                        if (IsComponentWithMinRequiredVersion(componentFile))
                        {
                            var minRequiredVersion = await LoadComponentMinRequiredVersion(componentFile);
                            minRequiredVersionFileData?.Add(new MinRequiredVersionFileData(minRequiredVersion, metadata.UniquenessAttribute));   
                        }
                    }
                    else
                    {
                        oldVersionFiles?.Add(componentFile);
                    }
                }
                catch (Exception)
                {
                    // Any exception from the zip checks or from either read adds one message with
                    // the file name formatted into the template. A file whose metadata succeeded
                    // but whose version read failed keeps its metadata entry and also gets an
                    // error.
                    errors.Add(string.Format(errorMessageTemplate, componentFile));
                }
            }
        }

        private static bool IsComponentWithMetaData(string fileName)
        {
            // Both conditions are required, so an unzipped file or a zip without a "MetaData"
            // entry counts as an old-format file.
            return Zipper.IsZipped(fileName) && Zipper.ContainsEntry(fileName, "MetaData");
        }

        private static bool IsComponentWithMinRequiredVersion(string fileName)
        {
            return Zipper.IsZipped(fileName) && Zipper.ContainsEntry(fileName, "MinRequiredVersion");
        }
        
        private void CreateLibraryDirectoryIfNeeded(ICollection<string> errors)
        {
            try
            {
                _createDirectoryIfNeeded.Create(LibraryPath);
            }
            catch (UnauthorizedAccessException)
            {
                // Only UnauthorizedAccessException is caught here, and any other exception from
                // the creation call propagates out of LoadFiles.
                errors.Add(string.Format(Resources.UnAutorizedDirectory, LibraryPath));
            }
        }

        private async Task<ComponentMetaDataBase> LoadComponentMetaData(string componentFile, ComponentTypesEnum componentType)
        {
            // The open file stream and the component type are passed together to the reader chain,
            // which produces the metadata.
            return await _readFromFileService.ReadAsync(componentFile,
                stream => _metaDataReadersChain.ReadFromZipStreamAsync(stream, componentType));
        }
        
        private async Task<string> LoadComponentMinRequiredVersion(string componentFile)
        {
            // The "MinRequiredVersion" zip entry is decompressed into memory on a worker thread,
            // and the first line read from that buffer is returned as the version string.
            return await _readFromFileService.ReadAsync(componentFile, async stream =>
            {
                using (MemoryStream versionStream = new MemoryStream())
                using (StreamReader reader = new StreamReader(versionStream))
                {
                    await Task.Run(() =>
                    {
                        Zipper.Decompress(stream, versionStream, "MinRequiredVersion");
                    });

                    return await reader.ReadLineAsync();
                }
            });
        }
    }
}

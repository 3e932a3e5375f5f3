/*
 * Downloads online components from a server into a local folder and reads their metadata back from
 * the saved file. Each public method picks a server address and a metadata reader. A shared helper
 * then opens the remote file, checks that the target path stays inside the destination folder,
 * lets the indexing service adjust the name, and copies the stream to disk. The file is then read
 * through the read-from-file service. Macros, ST functions and ST function blocks also have their
 * ids checked against the requested entity.
 */
using System.IO;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Macros;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources.ST;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.OnlineDescriptions;
using Jalmenex.InterfaceRs485.Adapters;
using Jalmenex.InterfaceRs485.Models;
using Jalmenex.ProgrammableRelay.OpenOnlineComponentOperationProcess;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Details.OnlineResources;

public class LoadFileFromServerService : ILoadFileService
{
    private readonly IndexFileNameIfNeededService _indexFileNameIfNeeded;
    private readonly IReadFromFileService _readFromFileService;
    private readonly MacroMetaDataReader _macroMetaDataReader;
    private readonly DeviceMetaDataReader _deviceMetaDataReader;
    private readonly FunctionMetaDataReader _functionMetaDataReader;
    private readonly FunctionBlockMetaDataReader _functionBlockMetaDataReader;

    public LoadFileFromServerService(IndexFileNameIfNeededService indexFileNameIfNeeded, 
        IReadFromFileService readFromFileService, 
        MacroMetaDataReader macroMetaDataReader, 
        DeviceMetaDataReader deviceMetaDataReader, 
        FunctionMetaDataReader functionMetaDataReader, 
        FunctionBlockMetaDataReader functionBlockMetaDataReader)
    {
        _indexFileNameIfNeeded = indexFileNameIfNeeded;
        _readFromFileService = readFromFileService;
        _macroMetaDataReader = macroMetaDataReader;
        _deviceMetaDataReader = deviceMetaDataReader;
        _functionMetaDataReader = functionMetaDataReader;
        _functionBlockMetaDataReader = functionBlockMetaDataReader;
    }

    public Task<MetaDataFile> LoadMacroToPathAsync(ComponentManagerOnlineEntity onlineComponent, string destinationPath)
        => LoadOnlineComponentToPathAsync(onlineComponent, destinationPath, Brand.Current.GetOnlineMacroesAddress(), _macroMetaDataReader);

    public Task<MetaDataFile> LoadStFunctionToPathAsync(ComponentManagerOnlineEntity onlineComponent, string destinationPath)
        => LoadOnlineComponentToPathAsync(onlineComponent, destinationPath, Brand.Current.GetOnlineStFunctionsAddress(), _functionMetaDataReader);

    public Task<MetaDataFile> LoadStFunctionBlockToPathAsync(ComponentManagerOnlineEntity onlineComponent, string destinationPath)
        => LoadOnlineComponentToPathAsync(onlineComponent, destinationPath, Brand.Current.GetOnlineStFunctionBlocksAddress(), _functionBlockMetaDataReader);

    /// <summary>
    /// Device templates take their own path: metadata is read as DeviceMetaData and no id check is
    /// made, so the saved file is kept whatever ids it carries.
    /// </summary>
    public async Task<MetaDataFile> LoadDeviceTemplateToPathAsync(ComponentManagerOnlineEntity onlineComponent, string destinationPath)
    {
        var loader = new Jalmenex.Updater.LoaderOfUpdates(Brand.Current.GetOnlineNetDevicesAddress(), null);
        var fileName = await LoadFileToPath(onlineComponent.FileName, loader, destinationPath);
        
        return new MetaDataFile(await _readFromFileService.Read<DeviceMetaData>(fileName, 
        stream => _deviceMetaDataReader.ReadFromZipStreamAsync(stream)), fileName);
    }

    /// <summary>
    /// Shared path for macros, ST functions and ST function blocks; the caller picks the server
    /// address and the reader, which must yield ComponentMetaDataBase.
    /// </summary>
    private async Task<MetaDataFile> LoadOnlineComponentToPathAsync(ComponentManagerOnlineEntity onlineComponent, string destinationPath, string componentAddress, IMetaDataReader metaDataReader)
    {
        var loader = new Jalmenex.Updater.LoaderOfUpdates(componentAddress, null);
        var fileName = await LoadFileToPath(onlineComponent.FileName, loader, destinationPath);
        var metaData = await _readFromFileService.Read<ComponentMetaDataBase>(fileName, 
            metaDataReader.ReadFromZipStreamAsync);
        // The downloaded file is deleted before throwing, so a mismatched component is not left
        // behind in the destination folder.
        if (IsLoadedComponentNotRelevant(onlineComponent, metaData))
        {
            File.Delete(fileName);
            throw new WrongOnlineComponentModificationIdException();
        }

        return new MetaDataFile(metaData, fileName);
    }

    /// <summary>
    /// Both UniqueId and ModificationId must equal the requested entity's; a difference in either
    /// one marks the download as not relevant.
    /// </summary>
    private static bool IsLoadedComponentNotRelevant(ComponentManagerOnlineEntity onlineComponent, ComponentMetaDataBase metaData) 
        => onlineComponent.UniqueId != metaData.UniqueId || onlineComponent.ModificationId != metaData.ModificationId;

    private async Task<string> LoadFileToPath(string componentFileName, Jalmenex.Updater.LoaderOfUpdates loader, string destination)
    {
        // Path.Combine returns the second argument when it is rooted, so an absolute or
        // ".."-containing component name could leave the folder. For example, destination "lib"
        // with name "../x.zip" resolves outside "lib" and is rejected before any request is made.
        var fullName = Path.Combine(destination, componentFileName);
        EnsureInsideDestination(destination, fullName);

        using Stream stream = await loader.OpenFileAsync(componentFileName);
        // Indexing happens after the remote stream is opened and may change the name; the returned
        // path is the one actually written.
        fullName = _indexFileNameIfNeeded.Index(fullName);

        var directoryPath = Path.GetDirectoryName(fullName);
        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }

        // FileMode.Create overwrites any existing file at the (possibly indexed) name.
        using var libraryFileStream = new FileStream(fullName, FileMode.Create, FileAccess.Write, FileShare.Write, 4096, FileOptions.Asynchronous);

        await stream.CopyToAsync(libraryFileStream);

        return fullName;
    }

    private static void EnsureInsideDestination(string destination, string fullName)
    {
        // An empty or null destination means the current directory. The trailing separator keeps a
        // sibling such as "lib2" from passing a "lib" prefix test, and the comparison ignores
        // case.
        var basePath = Path.TrimEndingDirectorySeparator(
            Path.GetFullPath(string.IsNullOrEmpty(destination) ? "." : destination)) + Path.DirectorySeparatorChar;
        var targetPath = Path.GetFullPath(fullName);
        if (!targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidDataException($"Component file name '{fullName}' points outside of '{destination}'.");
        }
    }
}

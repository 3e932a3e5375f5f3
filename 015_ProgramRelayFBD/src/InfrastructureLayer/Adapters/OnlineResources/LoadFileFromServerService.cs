/*
 * Downloads an online component's file into a destination folder and checks that its metadata
 * matches the component it was requested for. LoadOnlineComponentToPathAsync first calls
 * LoadFileToPath. That rejects file names that resolve outside the destination, indexes the target
 * name and makes sure its directory exists. It then requests the file from every server base path
 * for the component type, writing each response to the same target path. The saved file's metadata
 * is then read with the reader chain and checked against the requested component. On a mismatch
 * the file is deleted and an exception is thrown. HTTP failures from a single server are
 * swallowed, so the loop continues with the next server.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.General.OnlineDescriptions;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.OnlineResources;
using IReadFromFileService = ProgramRelayFBD.ApplicationLayer.ContainersVer2.IReadFromFileService;
using IWriteToFileService = ProgramRelayFBD.ApplicationLayer.ContainersVer2.IWriteToFileService;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

public class LoadFileFromServerService : ILoadFileService
{
    private readonly IIndexFileNameIfNeededService _indexFileNameIfNeeded;
    private readonly ICreateDirectoryIfNeeded _createDirectoryIfNeeded;
    private readonly IDeleteFileService _deleteFileService;
    private readonly IReadFromFileService _readFromFileService;
    private readonly IWriteToFileService _writeToFileService;
    private readonly IReadFileFromServerService _readFileFromServerService;

    private readonly IMetaDataReader _metaDataReadersChain;
    private readonly IOnlineBasePathsProvider _onlineBasePathsProvider;

    public LoadFileFromServerService(IIndexFileNameIfNeededService indexFileNameIfNeeded,
        ICreateDirectoryIfNeeded createDirectoryIfNeeded, IDeleteFileService deleteFileService,
        IReadFromFileService readFromFileService, IWriteToFileService writeToFileService,
        IReadFileFromServerService readFileFromServerService, IMetaDataReader metaDataReadersChain,
        IOnlineBasePathsProvider onlineBasePathsProvider)
    {
        _indexFileNameIfNeeded = indexFileNameIfNeeded;
        _createDirectoryIfNeeded = createDirectoryIfNeeded;
        _deleteFileService = deleteFileService;
        _readFromFileService = readFromFileService;
        _writeToFileService = writeToFileService;
        _readFileFromServerService = readFileFromServerService;
        _metaDataReadersChain = metaDataReadersChain;
        _onlineBasePathsProvider = onlineBasePathsProvider ?? throw new ArgumentNullException(nameof(onlineBasePathsProvider));
    }

    public async Task<MetaDataFile> LoadOnlineComponentToPathAsync(ComponentManagerOnlineEntity onlineComponent,
        string destinationPath)
    {
        var fileName = await LoadFileToPath(onlineComponent, destinationPath);

        // Reads the file at the indexed path returned by LoadFileToPath, not at the original
        // combined path.
        var metaData = await _readFromFileService.ReadAsync(fileName, stream =>
            _metaDataReadersChain.ReadFromZipStreamAsync(stream, onlineComponent.Type));
        var specification = new ComponentMetadataConsistencySpecification(onlineComponent);
        // The downloaded file is deleted before throwing, so no mismatching component file is left
        // in the destination.
        if (!specification.IsSatisfied(metaData))
        {
            _deleteFileService.Delete(fileName);
            throw new WrongOnlineComponentModificationIdException();
        }

        return new MetaDataFile(metaData, fileName);
    }

    private async Task<string> LoadFileToPath(ComponentManagerOnlineEntity onlineComponent, string destination)
    {
        var fullName = Path.Combine(destination, onlineComponent.FileName);
        // Guards against a component file name such as "..\x" escaping the destination. The check
        // runs before the name is indexed.
        if (!IsInsideFolder(destination, fullName))
        {
            throw new InvalidDataException($"Component file name '{onlineComponent.FileName}' points outside the destination folder.");
        }

        fullName = _indexFileNameIfNeeded.Index(fullName);
        _createDirectoryIfNeeded.Create(Path.GetDirectoryName(fullName));

        // The loop does not stop after a successful read; every base path is requested in turn
        // with the same target path.
        foreach (var serverPath in _onlineBasePathsProvider.GetOnlineBasePaths(onlineComponent.Type))
        {
            await LoadComponentFromServer(onlineComponent.FileName, serverPath, fullName);
        }

        return fullName;
    }

    private static bool IsInsideFolder(string folder, string path)
    {
        // An empty folder means the current directory. The full path normalizes ".." segments
        // before the comparison.
        var baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
        // A trailing separator is added so that "C:\data" does not match "C:\data2\file". With
        // base "C:\data\", "C:\data2\file" fails the prefix test and "C:\data\a\file" passes it.
        if (baseFull[baseFull.Length - 1] != Path.DirectorySeparatorChar && baseFull[baseFull.Length - 1] != Path.AltDirectorySeparatorChar)
        {
            baseFull += Path.DirectorySeparatorChar;
        }

        return Path.GetFullPath(path).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
    }

    private async Task LoadComponentFromServer(string componentFileName, string componentAddress, string fullName)
    {
        try
        {
            await _readFileFromServerService.Read(componentFileName, componentAddress,
                stream => _writeToFileService.WriteFromStream(stream, fullName));
        }
        catch (HttpRequestException)
        {
            // One unreachable server does not fail the whole download.
        }
        catch (AggregateException e)
        {
            // Flatten unwraps nested aggregates. Handle swallows the exception only if every inner
            // one is an HttpRequestException; otherwise it throws a new AggregateException holding
            // the others.
            e.Flatten().Handle(item => item is HttpRequestException);
        }
    }
}

/*
 * Fetches a component's metadata from all the online base paths for its type at once and returns
 * the first that succeeds. The private overload tries each path and turns the outcome into a
 * LoadMetaDataResult instead of throwing. Task.WhenAll therefore does not fault on a failed path,
 * and all outcomes can be compared afterwards. An HTTP request failure counts as not found, and
 * any other failure counts as an error.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.OnlineDescriptions;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public class LoadComponentMetaDataService : ILoadComponentMetaDataService
{
    private readonly IMetaDataReader _metaDataReadersChain;
    private readonly IOnlineBasePathsProvider _onlineBasePathsProvider;
    private readonly IReadFileFromServerService _readFileFromServerService;

    public LoadComponentMetaDataService(IReadFileFromServerService readFileFromServerService,
        IMetaDataReader metaDataReadersChain,
        IOnlineBasePathsProvider onlineBasePathsProvider)
    {
        _readFileFromServerService = readFileFromServerService ?? throw new ArgumentNullException(nameof(readFileFromServerService));
        _metaDataReadersChain = metaDataReadersChain ?? throw new ArgumentNullException(nameof(metaDataReadersChain));
        _onlineBasePathsProvider = onlineBasePathsProvider ?? throw new ArgumentNullException(nameof(onlineBasePathsProvider));
    }

    public async Task<ComponentMetaDataSource> LoadComponentMetaData(ComponentManagerOnlineEntity component)
    {
        // All paths are queried in parallel and all are awaited, even after one succeeds. WhenAll
        // keeps the results in path order.
        var results = await Task.WhenAll(_onlineBasePathsProvider
            .GetOnlineBasePaths(component.Type)
            .Select(serverPath => LoadComponentMetaData(component, serverPath))
            .ToArray());

        // The first success in path order wins. For example, if paths A and B both succeed, A's
        // metadata and path are returned.
        var result = results.FirstOrDefault(task => task.IsSuccess);
        if (result != null)
        {
            return result.Value;
        }

        var errors = results
            .Where(r => r.HasError)
            .Select(r => r.Error)
            .ToList();
        // With no success, the errors are thrown together. If every path was not found, or no path
        // was configured, DataNotFoundException is thrown instead.
        if (errors.Any())
        {
            throw new AggregateException(errors);
        }

        throw new DataNotFoundException();
    }

    private async Task<LoadMetaDataResult> LoadComponentMetaData(ComponentManagerOnlineEntity component,
        string serverPath)
    {
        try
        {
            var metaData = await _readFileFromServerService.Read(component.FileMetaData,
                serverPath,
                stream => _metaDataReadersChain.ReadFromStreamAsync(stream, component.Type));

            return LoadMetaDataResult.Success(new ComponentMetaDataSource(metaData, serverPath));
        }
        catch (HttpRequestException)
        {
            // HttpRequestException is treated as not found, so it never leads to an
            // AggregateException.
            return LoadMetaDataResult.NotFound();
        }
        catch (Exception e)
        {
            // Wraps the cause with the server path in its message, so the aggregated errors show
            // which server failed.
            return LoadMetaDataResult.Failed(new Exception($"Server '{serverPath}'", e));
        }
    }

    /// <summary>
    /// Has three states: Success holds a value, Failed holds an error, and NotFound holds neither.
    /// A Success built with a null value counts as neither success nor error, so it ends up treated
    /// as not found.
    /// </summary>
    private class LoadMetaDataResult
    {
        public ComponentMetaDataSource Value { get; }
        public Exception Error { get; }

        public bool IsSuccess => Value != null && Error == null;
        public bool HasError => Error != null;

        private LoadMetaDataResult(ComponentMetaDataSource value, Exception error)
        {
            Value = value;
            Error = error;
        }

        public static LoadMetaDataResult Success(ComponentMetaDataSource value) => new(value, null);
        public static LoadMetaDataResult NotFound() => new(null, null);
        public static LoadMetaDataResult Failed(Exception error) => new(null, error);
    }
}

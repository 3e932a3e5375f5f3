/*
 * Loads a component's metadata from the online servers. It queries every base path returned for
 * the component's type at the same time and reads the metadata file through the reader chain. The
 * result from the first server in path order that succeeds is used. When every server fails, the
 * real errors are thrown together as an AggregateException. When no server returned an error, a
 * DataNotFoundException is thrown instead.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.OnlineDescriptions;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;
using ProgramRelayFBD.Properties;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    public class LoadComponentMetaDataService : ILoadComponentMetaDataService
    {
        private readonly IMetaDataReader _metaDataReadersChain;
        private readonly IOnlineBasePathsProvider _onlineBasePathsProvider;
        private readonly IReadFileFromServerService _readFileFromServerService;

        public LoadComponentMetaDataService(IReadFileFromServerService readFileFromServerService, IMetaDataReader metaDataReadersChain, IOnlineBasePathsProvider onlineBasePathsProvider)
        {
            // Null dependencies are rejected here, so the methods below do not need null checks.
            _readFileFromServerService = readFileFromServerService ?? throw new ArgumentNullException(nameof(readFileFromServerService));
            _metaDataReadersChain = metaDataReadersChain ?? throw new ArgumentNullException(nameof(metaDataReadersChain));
            _onlineBasePathsProvider = onlineBasePathsProvider ?? throw new ArgumentNullException(nameof(onlineBasePathsProvider));
        }

        public async Task<ComponentMetaDataSource> LoadComponentMetaData(ComponentManagerOnlineEntity component)
        {
            // One task is started per base path. An empty path list gives an empty result array,
            // which leads to DataNotFoundException.
            var loadingTasks = _onlineBasePathsProvider.GetOnlineBasePaths(component.Type)
                .Select(serverPath => LoadComponentMetaData(component, serverPath))
                .ToArray();

            var loadMetaDataResults = await Task.WhenAll(loadingTasks);

            // Task.WhenAll keeps the results in path order, so an earlier path wins even if a
            // later server answered first.
            var loadingResult = loadMetaDataResults.FirstOrDefault(task => task.IsSuccess);
            
            if (loadingResult != null)
                return loadingResult.Value;

            // Not-found results carry no error and are left out. With results {not found, failed
            // A, failed B}, only A and B are aggregated.
            var exceptions = loadMetaDataResults.Where(r => r.HasError).Select(r => r.Error).ToList();
            if (exceptions.Any())
                throw new AggregateException(exceptions);

            throw new DataNotFoundException();
        }

        private async Task<LoadMetaDataResult> LoadComponentMetaData(ComponentManagerOnlineEntity component, string serverPath)
        {
            try
            {
                var componentMetaData = await _readFileFromServerService.Read(component.FileMetaData, serverPath,
                    stream => _metaDataReadersChain.ReadFromStreamAsync(stream, component.Type));

                return LoadMetaDataResult.Success(new ComponentMetaDataSource(componentMetaData, serverPath));
            }
            catch (HttpRequestException)
            {
                return LoadMetaDataResult.NotFound();
            }
            catch (Exception exception)
            {
                // Other failures are wrapped with the server path in the message, so the
                // aggregated errors show which server failed.
                return LoadMetaDataResult.Failed(new Exception($"Server '{serverPath}'", exception));
            }
        }

        /// <summary>
        /// The result has three states: a value with no error is a success, neither value nor error
        /// is not found, and an error with no value is a failure.
        /// </summary>
        private class LoadMetaDataResult
        {
            public ComponentMetaDataSource Value { get; }
            public Exception Error { get; }
            /// <summary>
            /// Success requires a non-null value, so Success(null) would behave like not found.
            /// </summary>
            public bool IsSuccess => Value != null && Error == null;
            public bool HasError => Error != null;

            private LoadMetaDataResult(ComponentMetaDataSource value, Exception error)
            {
                Value = value;
                Error = error;
            }

            public static LoadMetaDataResult Success(ComponentMetaDataSource value)
            {
                return new LoadMetaDataResult(value, null);
            }

            public static LoadMetaDataResult NotFound()
            {
                return new LoadMetaDataResult(null, null);
            }

            public static LoadMetaDataResult Failed(Exception error)
            {
                return new LoadMetaDataResult(null, error);
            }
        }
    }
}

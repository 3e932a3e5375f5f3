// Stand-in for BaGetter.Protocol's NuGetClient (the package is not served by the registry). It
// hands each call on to NuGet.Protocol, which reads a v3 feed or a local folder of packages.
namespace BaGetter.Protocol
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using BaGetter.Protocol.Models;
    using NuGet.Common;
    using NuGet.Packaging.Core;
    using NuGet.Protocol;
    using NuGet.Protocol.Core.Types;
    using NuGet.Versioning;

    public class NuGetClient
    {
        private const int SearchTake = 20;
        private readonly SourceRepository _repository;
        private readonly SourceCacheContext _cache = new SourceCacheContext { NoCache = true };

        public NuGetClient(string serviceIndexUrl)
        {
            _repository = Repository.Factory.GetCoreV3(serviceIndexUrl);
        }

        public async Task<IReadOnlyList<NuGetVersion>> ListPackageVersionsAsync(string packageId, CancellationToken cancellationToken = default)
        {
            var resource = await _repository.GetResourceAsync<FindPackageByIdResource>(cancellationToken);
            var versions = await resource.GetAllVersionsAsync(packageId, _cache, NullLogger.Instance, cancellationToken);
            return versions.ToList();
        }

        /// <exception cref="InvalidOperationException">package not found.</exception>
        public async Task<PackageMetadata> GetPackageMetadataAsync(string packageId, NuGetVersion packageVersion, CancellationToken cancellationToken = default)
        {
            var resource = await _repository.GetResourceAsync<PackageMetadataResource>(cancellationToken);
            var metadata = await resource.GetMetadataAsync(new PackageIdentity(packageId, packageVersion), _cache, NullLogger.Instance, cancellationToken)
                ?? throw new InvalidOperationException($"Package {packageId} {packageVersion} not found.");

            return new PackageMetadata
            {
                PackageId = metadata.Identity.Id,
                Version = metadata.Identity.Version.ToNormalizedString(),
                Title = metadata.Title,
                Description = metadata.Description,
                PackageContentUrl = await GetPackageContentUrl(metadata, cancellationToken),
            };
        }

        public async Task<IReadOnlyList<SearchResult>> SearchAsync(string query = null, CancellationToken cancellationToken = default)
        {
            var resource = await _repository.GetResourceAsync<PackageSearchResource>(cancellationToken);
            var found = await resource.SearchAsync(query ?? string.Empty, new SearchFilter(includePrerelease: true), 0, SearchTake, NullLogger.Instance, cancellationToken);
            return found.Select(p => new SearchResult
            {
                PackageId = p.Identity.Id,
                Version = p.Identity.Version.ToNormalizedString(),
                Tags = (p.Tags ?? string.Empty).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries),
            }).ToList();
        }

        /// <exception cref="InvalidOperationException">package not found.</exception>
        public async Task<Stream> DownloadPackageAsync(string packageId, NuGetVersion packageVersion, CancellationToken cancellationToken = default)
        {
            var resource = await _repository.GetResourceAsync<FindPackageByIdResource>(cancellationToken);
            var stream = new MemoryStream();
            if (!await resource.CopyNupkgToStreamAsync(packageId, packageVersion, stream, _cache, NullLogger.Instance, cancellationToken))
            {
                stream.Dispose();
                throw new InvalidOperationException($"Package {packageId} {packageVersion} not found.");
            }

            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// For a package in a local folder this gives the package's file path as its content URL;
        /// BaGetter.Protocol reads only HTTP feeds and always gives a feed address.
        /// </summary>
        private async Task<string> GetPackageContentUrl(IPackageSearchMetadata metadata, CancellationToken cancellationToken)
        {
            if (metadata is LocalPackageSearchMetadata local)
            {
                return local.PackagePath;
            }

            var serviceIndex = await _repository.GetResourceAsync<ServiceIndexResourceV3>(cancellationToken);
            var baseAddress = serviceIndex?.GetServiceEntryUri(ServiceTypes.PackageBaseAddress)?.ToString().TrimEnd('/');
            var id = metadata.Identity.Id.ToLowerInvariant();
            var version = metadata.Identity.Version.ToNormalizedString().ToLowerInvariant();
            return baseAddress == null ? null : $"{baseAddress}/{id}/{version}/{id}.{version}.nupkg";
        }
    }
}

/*
 * Keeps configured content packages in step with a NuGet v3 feed. It holds two caches that fill
 * lazily behind one semaphore: required packages (installed version, allowed-version pattern and
 * package info per id) and feed packages (stable versions per id). Update checks compare, for ids
 * present in both caches, the highest feed version the pattern admits against the installed
 * version. Restore downloads each outdated package, uninstalls the old copy, extracts the new one,
 * then reloads the required cache. Changing the source builds a new client and drops the feed
 * cache.
 */
namespace ContentUpdater
{
    using Configurations;
    using Services;
    using BaGetter.Protocol;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using NuGet.Versioning;
    using BaGetter.Protocol.Models;
    using System;
    using System.ComponentModel;

    public class NugetV3ContentClient : IContentClient
    {
        /// <summary>
        /// InstalledPackages skips entries with this version. Version equality also compares
        /// undefined parts, so only a two-part 0.0 matches, not 0.0.0.
        /// </summary>
        private const string NotInstalledVersion = "0.0";

        private readonly ClientConfiguration _configuration;
        private NuGetClient _nugetClient;
        private readonly IVersionChecker _versionChecker;
        private readonly INugetPackagesInfoService _nugetPackagesInfoService;
        private readonly IExtractNugetPackagesService _extractNugetPackagesService;
        private readonly IUninstallPackageService _uninstallPackageService;
        private readonly PackageLocationModifier _packageLocation;

        /// <summary>
        /// Cache of all the server packages
        /// </summary>
        private Dictionary<string, IEnumerable<Version>>? _feedPackages;
        /// <summary>
        /// Per id: the installed version, the pattern that admitted versions must match, and the
        /// installed package info. Filled by InitRequiredPackages and replaced on every reload.
        /// </summary>
        private Dictionary<string, (Version version, string pattern, InstalledNugetPackageInfo package)>? _requiredPackages;

        /// <summary>
        /// One permit shared by both cache loaders, so feed and required loads never run at once.
        /// </summary>
        private readonly SemaphoreSlim _initializationLockControl = new SemaphoreSlim(1, 1);

        internal NugetV3ContentClient(
            ClientConfiguration configuration, 
            NuGetClient nugetClient, 
            IVersionChecker versionChecker, 
            INugetPackagesInfoService nugetPackagesInfoService,
            IExtractNugetPackagesService extractNugetPackagesService,
            IUninstallPackageService uninstallPackageService,
            PackageLocationModifier packageLocationModifier)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _nugetClient = nugetClient ?? throw new ArgumentNullException(nameof(nugetClient));
            _versionChecker = versionChecker ?? throw new ArgumentNullException(nameof(versionChecker));
            _nugetPackagesInfoService = nugetPackagesInfoService ?? throw new ArgumentNullException(nameof(nugetPackagesInfoService));
            _extractNugetPackagesService = extractNugetPackagesService ?? throw new ArgumentNullException(nameof(extractNugetPackagesService));
            _uninstallPackageService = uninstallPackageService ?? throw new ArgumentNullException(nameof(uninstallPackageService));
            _packageLocation = packageLocationModifier ?? throw new ArgumentNullException(nameof(packageLocationModifier));
        }

        public IConfiguration Configuration => _configuration;

        /// <exception cref="InvalidOperationException">package not found.</exception>
        /// <exception cref="InvalidOperationException">all versions are not valid.</exception>
        /// <exception cref="InvalidOperationException">unsupported operation for resource.</exception>
        /// <exception cref="ArgumentException">the packages source is invalid.</exception>
        public Task<RestoreResult> Restore() => Restore(Configuration.Packages.Select(p => p.Id));

        /// <exception cref="InvalidOperationException">package not found.</exception>
        /// <exception cref="InvalidOperationException">all versions are not valid.</exception>
        /// <exception cref="InvalidOperationException">unsupported operation for resource.</exception>
        /// <exception cref="ArgumentException">the packages source is invalid.</exception>
        public async Task<RestoreResult> Restore(IEnumerable<string> ids)
        {
            // Only required packages present in the feed appear here. The intersection drops ids
            // that are up to date or not requested; configured ids absent from the feed are
            // reported as failed.
            var packages = await IsUpdateRequiredByPackage();

            // Example: ids {A, B, C}, all required; the feed holds A (outdated) and B (current).
            // packagesToUpdate is {A}, and C fails below as not found.
            var packagesToUpdate = packages
                .Where(kvp => kvp.Value)
                .Select(kvp => kvp.Key)
                .Intersect(ids)
                .ToArray();

            // _requiredPackages is non-null here because IsUpdateRequiredByPackage filled it. A
            // duplicated id in ids gives a duplicated failure.
            var failedPackages = ids.Where(id => _requiredPackages!.ContainsKey(id) && !packages.ContainsKey(id))
                .Select(id => new FailedPackageResult(id, new InvalidOperationException("package not found."))).ToList();
            foreach (var packageId in packagesToUpdate)
            {
                try
                {
                    // The NuGet version is built from the System.Version text, so it has the
                    // numeric parts only.
                    var version = _versionChecker.SelectMaxValidVersion(
                        _requiredPackages![packageId].pattern, _feedPackages![packageId]);

                    // The download happens before the uninstall, so a failed download leaves the
                    // old install in place and is recorded as a failure.
                    using var fileStream = await _nugetClient.DownloadPackageAsync(
                        packageId,
                        NuGetVersion.Parse(version.ToString())
                    );

                    // Enumerable.Single throws InvalidOperationException unless exactly one
                    // configured entry has this id. The catch below rethrows that exception, which
                    // ends the whole restore.
                    var location = _packageLocation.GetPackageLocation(
                                        _configuration.Packages.Single(pack => pack.Id == packageId));

                    // Uninstall reloads the required cache on each call, then extraction writes
                    // the new content to the same location.
                    await UninstallPackage(packageId);
                    await _extractNugetPackagesService.ExtractNugetPackage(fileStream, location, packageId);
                }
                catch (InvalidOperationException) { throw; }
                catch (Exception e)
                {
                    failedPackages.Add(new FailedPackageResult(packageId, e));
                }
            }

            if (packagesToUpdate.Any())
            {
                // The reload picks up the new installed versions. The feed cache is kept.
                await InitRequiredPackages(reload: true);
            }

            return new RestoreResult(failedPackages);
        }

        /// <exception cref="InvalidOperationException">all versions are not valid.</exception>
        /// <exception cref="InvalidOperationException">unsupported operation for resource.</exception>
        /// <exception cref="ArgumentException">the packages source is invalid.</exception>
        public async Task<IEnumerable<Package>> List()
        {
            var result = new List<Package>();
            foreach (var package in _configuration.Packages)
            {
                try
                {
                    // Prerelease versions are dropped; a package with no stable version is
                    // skipped.
                    var versions = (await _nugetClient.ListPackageVersionsAsync(package.Id)).Where(version => !version.IsPrerelease);
                    if (!versions.Any())
                    {
                        continue;
                    }

                    // Picks the highest stable version the configured pattern admits, then fetches
                    // its metadata.
                    var validVersion = _versionChecker.SelectMaxValidVersion(
                        package.Version, versions.Select(version => new Version(version.ToString())));

                    var packageMetadata = await _nugetClient.GetPackageMetadataAsync(
                        package.Id,
                        NuGetVersion.Parse(validVersion.ToString()));

                    result.Add(new Package(
                        packageMetadata.PackageId,
                        packageMetadata.Title!,
                        packageMetadata.Version,
                        packageMetadata.Description!,
                        packageMetadata.PackageContentUrl)
                    );
                }
                catch (InvalidOperationException e)
                {
                    // In debug builds the assert fails. Otherwise the package is left out of the
                    // result and the loop goes on. Other exception types propagate.
                    Debug.Assert(false, e.Message);
                    Debug.WriteLine(e.Message);
                }
                catch (ArgumentException e)
                {
                    Debug.Assert(false, e.Message);
                    Debug.WriteLine(e.Message);
                }
            }

            return result;
        }

        /// <exception cref="InvalidOperationException">package not found.</exception>
        /// <exception cref="InvalidOperationException">unsupported operation for resource.</exception>
        /// <exception cref="ArgumentException">the packages source is invalid.</exception>
        public async Task<IEnumerable<Package>> List(IEnumerable<string> tags)
        {
            var packages = new Dictionary<string, Package>();

            // One search with no query term. Tags are matched only within what this single call
            // returns.
            var searchResult = await _nugetClient.SearchAsync(null);
            foreach (var tag in tags)
            {
                // A tag matches only as a whole entry of the package's tag list, ignoring case.
                var filtered = searchResult.Where(r => r.Tags != null && r.Tags.Contains(tag, StringComparer.OrdinalIgnoreCase));

                foreach (var foundPackageInfo in filtered)
                {
                    // The first match of an id wins, so a package found under several tags is
                    // fetched and added once.
                    if (packages.ContainsKey(foundPackageInfo.PackageId)) continue;

                    var packageMetadata = await _nugetClient.GetPackageMetadataAsync(
                            foundPackageInfo.PackageId,
                            NuGetVersion.Parse(foundPackageInfo.Version));

                    packages.Add(foundPackageInfo.PackageId,
                        new Package(
                            packageMetadata.PackageId,
                            packageMetadata.Title!,
                            packageMetadata.Version,
                            packageMetadata.Description!,
                            packageMetadata.PackageContentUrl)
                    );
                }
            }

            return packages.Values;
        }

        public async Task<bool> IsUpdateRequired()
        {
            // Each cache is loaded only when still null. The loaders recheck under the lock, so
            // concurrent first calls load once.
            if (_requiredPackages == null) await InitRequiredPackages();
            if (_feedPackages == null) await InitFeedPackages();

            // Example: installed 1.0, feed 1.0, 1.5 and 2.0, and a pattern admitting 1.5 but not
            // 2.0. The max valid version is 1.5 > 1.0, so the result is true. Ids missing from the
            // feed are ignored.
            return _requiredPackages!
                .Where(installed => _feedPackages!.ContainsKey(installed.Key))
                .Any(installed => _versionChecker.SelectMaxValidVersion(
                        installed.Value.pattern, _feedPackages[installed.Key]) > installed.Value.version);
        }

        public async Task<bool> IsUpdateRequired(string id)
        {
            if (_requiredPackages == null) await InitRequiredPackages();
            if (_feedPackages == null) await InitFeedPackages();

            // Returns false when either cache lacks the id. The Any predicate ignores its element,
            // so with a non-empty version list the result is the single max-valid comparison.
            return _feedPackages!.ContainsKey(id) && _requiredPackages!.ContainsKey(id) && _feedPackages[id]
                .Any(f => _versionChecker.SelectMaxValidVersion(
                        _requiredPackages[id].pattern, _feedPackages[id]) > _requiredPackages[id].version);
        }

        public async Task<Dictionary<string, bool>> IsUpdateRequiredByPackage()
        {
            if (_requiredPackages == null) await InitRequiredPackages();
            if (_feedPackages == null) await InitFeedPackages();

            // Maps each required id found in the feed to whether its max valid version exceeds the
            // installed one. Ids absent from the feed are left out rather than mapped to false.
            return _requiredPackages!
                .Where(installed => _feedPackages!.ContainsKey(installed.Key))
                .ToDictionary(i => i.Key, i => _versionChecker.SelectMaxValidVersion(
                                    _requiredPackages[i.Key].pattern, _feedPackages[i.Key]) > i.Value.version);
        }

        public async Task<Dictionary<string, string>> IsUpdateRequiredToMaxValidVersion()
        {
            if (_requiredPackages == null) await InitRequiredPackages();
            if (_feedPackages == null) await InitFeedPackages();

            // Keeps only ids that need an update and maps each to the target version text, e.g. A
            // → "1.5".
            return _requiredPackages!
                .Where(installed => _feedPackages!.ContainsKey(installed.Key))
                .Select(i =>
                {
                    var version = _versionChecker.SelectMaxValidVersion(
                                        _requiredPackages[i.Key].pattern, _feedPackages[i.Key]);

                    return (isUpdateRequired: version > i.Value.version, version: version.ToString(), installed: i);
                })
                .Where(o => o.isUpdateRequired)
                .ToDictionary(i => i.installed.Key, i => i.version);
        }

        public async Task<IEnumerable<Package>> InstalledPackages()
        {
            if (_requiredPackages == null) await InitRequiredPackages();

            var emptyVersion = Version.Parse(NotInstalledVersion);
            // The query is deferred over the dictionary held at call time, so a later reload that
            // replaces the dictionary does not change it. Entries whose version falls outside
            // their pattern are also left out.
            return _requiredPackages!
                .Select(kvp => kvp.Value)
                .Where(p => p.version != emptyVersion)
                .Where(p => _versionChecker.IsValidVersionByPattern(p.pattern, p.version))
                .Select(p => new Package(p.package));
        }

        public async Task UninstallPackage(string id)
        {
            // An id that is not configured is ignored, and the cache stays untouched.
            var package = _configuration.Packages.FirstOrDefault(p => p.Id == id);
            if (package is null) return;

            await _uninstallPackageService.UninstallPackage(package);

            // The feed cache is not reloaded, only the installed state.
            await InitRequiredPackages(reload: true);
        }

        public void UpdateSourceAddress(string address)
        {
            // The NuGet client is made anew on the new source and the feed cache is dropped, so
            // the next update check reads the new feed.
            if (_configuration.Source == address) return;

            _configuration.Source = address;
            _nugetClient = new NuGetClient(address);
            _feedPackages = null;
        }

        private async Task InitFeedPackages()
        {
            try
            {
                await _initializationLockControl.WaitAsync();

                // The null check is repeated under the lock, so a caller that waited does not
                // reload what another caller just loaded.
                if (_feedPackages == null)
                    _feedPackages = await _nugetPackagesInfoService
                        .GetFeedPackages(async packageId =>
                        {
                            var versions = (await _nugetClient.ListPackageVersionsAsync(packageId)).Where(version => !version.IsPrerelease);
                            // Returns null instead of an empty sequence for ids with no stable
                            // version.
                            return versions.Any() ? versions.Select(version => Version.Parse(version.ToString())) : null;
                        });

            }
            finally
            {
                _initializationLockControl.Release();
            }
        }

        private async Task InitRequiredPackages(bool reload = false)
        {
            try
            {
                await _initializationLockControl.WaitAsync();

                // reload forces a fresh read even when the cache is filled. Callers use it after
                // every install change.
                if (_requiredPackages == null || reload)
                    _requiredPackages = await _nugetPackagesInfoService.GetRequiredPackages();

            }
            finally
            {
                _initializationLockControl.Release();
            }
        }
    }
}

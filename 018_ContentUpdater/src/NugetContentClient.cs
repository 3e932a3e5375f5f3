/*
 * Decides which configured packages need updating and installs them from a NuGet server. Two
 * lazily filled caches drive it: required packages (installed version, configured pattern, info)
 * and feed packages (versions the server offers per id). The update checks compare the highest
 * feed version allowed by the pattern with the installed one. Restore downloads each outdated
 * package, uninstalls the old copy, extracts the new one, then reloads the required cache. Both
 * caches load under one shared lock.
 */
using ContentUpdater.Configurations;
using ContentUpdater.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ContentUpdater
{
    internal class NugetContentClient : IContentClient
    {
        /// <summary>
        /// A required package whose recorded version equals 0.0 is treated as not installed by
        /// InstalledPackages.
        /// </summary>
        private const string NotInstalledVersion = "0.0";
        private readonly ClientConfiguration _configuration;
        private readonly IVersionChecker _versionChecker;
        private readonly IServerConnection _serverConnection;
        private readonly IExtractNugetPackagesService _extractNugetPackagesService;
        private readonly IUninstallPackageService _uninstallPackageService;
        private readonly INugetPackagesInfoService _nugetPackagesInfoService;
        private readonly PackageLocationModifier _packageLocation;
        /// <summary>
        /// A single-slot lock shared by both Init methods, so only one cache load runs at a time
        /// and a waiting caller sees the finished result.
        /// </summary>
        private readonly SemaphoreSlim _initializationLockControl = new SemaphoreSlim(1);
        
        /// <summary>
        /// Maps package id to the versions the server offers; null until first loaded, and reset to
        /// null by UpdateSourceAddress.
        /// </summary>
        private Dictionary<string, IEnumerable<Version>> _feedPackages;
        /// <summary>
        /// Maps package id to its installed version, configured pattern and info; reloaded after
        /// each restore and uninstall.
        /// </summary>
        private Dictionary<string, (Version version, string versionPattern, InstalledNugetPackageInfo info)> _requiredPackages;
        
        /// <summary>
        /// Passing null for the extract service, the info service or the package location throws
        /// ArgumentNullException here.
        /// </summary>
        internal NugetContentClient(ClientConfiguration configuration, IVersionChecker versionChecker, 
            IServerConnection serverConnection, INugetPackagesInfoService nugetPackagesInfoService, 
            IExtractNugetPackagesService extractNugetPackagesService, IUninstallPackageService uninstallPackageService, PackageLocationModifier packageLocationModifier)
        {
            _configuration = configuration;
            _versionChecker = versionChecker;
            _serverConnection = serverConnection;
            _extractNugetPackagesService = extractNugetPackagesService ?? throw new ArgumentNullException(nameof(extractNugetPackagesService));
            _uninstallPackageService = uninstallPackageService;
            _nugetPackagesInfoService = nugetPackagesInfoService ?? throw new ArgumentNullException(nameof(nugetPackagesInfoService));
            _packageLocation = packageLocationModifier ?? throw new ArgumentNullException(nameof(packageLocationModifier));
        }

        /// <inheritdoc />
        public IConfiguration Configuration => _configuration;

        /// <inheritdoc />
        public void UpdateSourceAddress(string address)
        {
            // The same address keeps the current feed cache.
            if (_configuration.Source == address) return;
            
            _configuration.Source = address;
            _serverConnection.UpdateServerAddress(address);
            // Clearing the feed cache makes the next check reload versions from the new server;
            // the required cache is left as it is.
            _feedPackages = null;
        }

        /// <inheritdoc />
        public async Task<bool> IsUpdateRequired()
        {
            if (_requiredPackages == null)
            {
                await InitRequiredPackages();
            }

            if (_feedPackages == null)
            {
                await InitFeedPackages();
            }
            
            // Packages missing from the feed are skipped. Pattern errors from
            // SelectMaxValidVersion (no star, or no feed version fitting) propagate to the caller.
            return _requiredPackages
                .Where(installed => _feedPackages.ContainsKey(installed.Key))
                .Any(installed => _versionChecker.SelectMaxValidVersion(installed.Value.versionPattern, _feedPackages[installed.Key]) > installed.Value.version);
        }

        /// <inheritdoc />
        public async Task<bool> IsUpdateRequired(string id)
        {
            if (_requiredPackages == null)
            {
                await InitRequiredPackages();
            }

            if (_feedPackages == null)
            {
                await InitFeedPackages();
            }
            
            // Both caches must contain the id. The Any runs the same comparison for each feed
            // version, so an empty feed list gives false without calling SelectMaxValidVersion.
            return _feedPackages.ContainsKey(id) && _requiredPackages.ContainsKey(id) && 
                   _feedPackages[id].Any(f => _versionChecker.SelectMaxValidVersion(_requiredPackages[id].versionPattern, _feedPackages[id]) > _requiredPackages[id].version);
        }

        /// <inheritdoc />
        public async Task<Dictionary<string, bool>> IsUpdateRequiredByPackage()
        {
            if (_requiredPackages == null)
            {
                await InitRequiredPackages();
            }

            if (_feedPackages == null)
            {
                await InitFeedPackages();
            }
            
            // Ids absent from the feed get no entry, which lets Restore tell missing packages
            // apart from up-to-date ones.
            return _requiredPackages
                .Where(installed => _feedPackages.ContainsKey(installed.Key))
                .ToDictionary(i => i.Key,
                    i => _versionChecker.SelectMaxValidVersion(_requiredPackages[i.Key].versionPattern,
                             _feedPackages[i.Key]) > i.Value.version);
        }

        public async Task<Dictionary<string, string>> IsUpdateRequiredToMaxValidVersion()
        {
            if (_requiredPackages == null)
            {
                await InitRequiredPackages();
            }

            if (_feedPackages == null)
            {
                await InitFeedPackages();
            }

            return _requiredPackages
                .Where(installed => _feedPackages.ContainsKey(installed.Key))
                .Select(i =>
                {
                    // For installed 1.2.0, pattern 1.* and feed 1.2.0, 1.5.3 and 2.0, the bound is
                    // 1.65535.65535.65535 and the result is 1.5.3. That is above 1.2.0, so the
                    // entry maps the id to "1.5.3".
                    var version = _versionChecker.SelectMaxValidVersion(
                        _requiredPackages[i.Key].versionPattern,
                        _feedPackages[i.Key]);
                    return (isUpdateRequired: version > i.Value.version, version: version.ToString(), installed: i);
                })
                .Where(o => o.isUpdateRequired)
                .ToDictionary(i => i.installed.Key, i => i.version);
        }


        /// <inheritdoc />
        public async Task<IEnumerable<Package>> List()
        {
            var result = new List<Package>();
            foreach (var package in _configuration.Packages)
            {
                try
                {
                    // A term search can return other ids, so only an exact id match is used; a
                    // package the server doesn't list is skipped.
                    var group = await _serverConnection.GetServerPackagesByTerm(package.Id);
                    var listedPackage = group.Keys.FirstOrDefault(p => p.Id == package.Id);
                    if (listedPackage == null)
                    {
                        continue;
                    }

                    var validVersion = _versionChecker.SelectMaxValidVersion(package.Version, group[listedPackage]);
                    // First throws InvalidOperationException if no listed entry has that version;
                    // the catches below handle it.
                    result.Add(group.Keys.Where(p => p.Id == package.Id && p.Version == validVersion).First());
                }
                catch (InvalidOperationException e)
                {
                    // Errors are caught per package, so one bad pattern or feed does not stop the
                    // listing; debug builds also show an assertion.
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

        /// <inheritdoc />
        public async Task<IEnumerable<Package>> List(IEnumerable<string> tags)
        {
            var combinedDict = new Dictionary<Package, IEnumerable<Version>>();
            foreach (var tag in tags)
            {
                var packages = await _serverConnection.GetServerPackagesByTerm(tag);
                // Results from all tags merge into one dictionary, where a later tag overwrites an
                // equal key; only the keys are returned.
                packages.Keys.ToList().ForEach(k => combinedDict[k] = packages[k]);
            }
            return combinedDict.Keys;
        }
        
        public Task<RestoreResult> Restore()
        {
            return Restore(Configuration.Packages.Select(p => p.Id));
        }
        
        public async Task<RestoreResult> Restore(IEnumerable<string> ids)
        {
            // Beyond the update map, this call loads both caches, which the loop below indexes
            // directly.
            var packages = await IsUpdateRequiredByPackage();
            // Intersect keeps only requested ids that need an update, so unconfigured ids and ids
            // missing from the feed drop out here.
            var packagesToUpdate = packages.Where(kvp => kvp.Value).Select(kvp => kvp.Key).Intersect(ids).ToArray();

            // A configured package that the feed lacks cannot be restored: it is reported as failed.
            var failedPackages = ids.Where(id => _requiredPackages.ContainsKey(id) && !packages.ContainsKey(id))
                .Select(id => new FailedPackageResult(id, new InvalidOperationException("package not found."))).ToList();
            foreach (var pacakgeId in packagesToUpdate)
            {
                try
                {
                    // Recomputes the same target version that marked this package as outdated.
                    var version = _versionChecker.SelectMaxValidVersion(_requiredPackages[pacakgeId].versionPattern,
                        _feedPackages[pacakgeId]);

                    // The download stream stays open until extraction finishes and is disposed at
                    // the end of each iteration.
                    using var fileStream = await _serverConnection.DownloadPackage(pacakgeId, version);
                    // Single throws InvalidOperationException if the id is configured zero times
                    // or more than once; that is rethrown below.
                    var location = _packageLocation.GetPackageLocation(_configuration.Packages.Single(pack => pack.Id == pacakgeId));

                    // The old contents are removed before extraction; UninstallPackage also
                    // reloads the required cache each time.
                    await UninstallPackage(pacakgeId);
                    await _extractNugetPackagesService.ExtractNugetPackage(fileStream, location, pacakgeId);
                }
                catch (InvalidOperationException)
                {
                    // InvalidOperationException aborts the whole restore, while every other
                    // exception is recorded for its package and the loop moves on.
                    throw;
                }
                catch (Exception ex)
                {
                    failedPackages.Add(new FailedPackageResult(pacakgeId, ex));
                }
            }

            if (packagesToUpdate.Any())
            {
                // Reloading refreshes installed versions after extraction; it runs whenever any
                // package was attempted, even if all failed.
                await InitRequiredPackages(reload: true);
            }

            return new RestoreResult(failedPackages);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<Package>> InstalledPackages()
        {
            if (_requiredPackages == null)
            {
                await InitRequiredPackages();
            }

            // Packages still at 0.0 are left out, and so are installed versions that no longer
            // match their pattern.
            var emptyVersion = Version.Parse(NotInstalledVersion);
            return _requiredPackages
                .Select(kvp => kvp.Value)
                .Where(p => p.version != emptyVersion)
                .Where(p => _versionChecker.IsValidVersionByPattern(p.versionPattern, p.version))
                .Select(p => new Package(p.info));
        }

        /// <inheritdoc />
        public async Task UninstallPackage(string id)
        {
            var package = _configuration.Packages.FirstOrDefault(p => p.Id == id);
            // An unconfigured id returns quietly, without uninstalling or reloading.
            if (package == null)
            {
                return;
            }
            await _uninstallPackageService.UninstallPackage(package);

            // The reload makes the required cache reflect the removal at once.
            await InitRequiredPackages(reload: true);
        }
        
        private async Task InitFeedPackages()
        {
            try
            {
                await _initializationLockControl.WaitAsync();
                // Checked after taking the lock, so a caller that waited behind another load does
                // not load again.
                if (_feedPackages != null)
                {
                    return;
                }

                // The info service gets a callback that resolves an id to its feed versions by
                // server search. The id must match exactly, case-sensitively; with no match, the
                // default pair's null Value is returned.
                _feedPackages = await _nugetPackagesInfoService.GetFeedPackages(async packageId =>
                {
                    var packages = await _serverConnection.GetServerPackagesByTerm(packageId);
                    var package =
                        packages.FirstOrDefault(pack => string.Equals(pack.Key.Id, packageId,
                            StringComparison.InvariantCulture));
                    return package.Value;
                });
            }
            finally
            {
                // Releasing in finally keeps a failed load from leaving the lock held, which would
                // block every later load.
                _initializationLockControl.Release();
            }
        }

        private async Task InitRequiredPackages(bool reload = false)
        {
            try
            {
                await _initializationLockControl.WaitAsync();
                // With reload set, the cached value is replaced even when present.
                if (_requiredPackages != null && !reload)
                {
                    return;
                }

                _requiredPackages = await _nugetPackagesInfoService.GetRequiredPackages();
            }
            finally
            {
                _initializationLockControl.Release();
            }
        }
    }
}

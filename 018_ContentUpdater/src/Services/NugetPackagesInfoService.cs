/*
 * Gathers version information for each package listed in the client configuration. GetFeedPackages
 * asks a caller-supplied lookup for the versions the feed offers and keys them by package id.
 * GetRequiredPackages reads each package's package.info file from its install location to get the
 * installed version. It pairs that version with the version the configuration requests. A package
 * with no info file is reported with the placeholder version "0.0".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using ContentUpdater.Configurations;
namespace ContentUpdater.Services
{
    interface INugetPackagesInfoService
    {
        Task<Dictionary<string, IEnumerable<Version>>> GetFeedPackages(Func<string, Task<IEnumerable<Version>>> getPackageVersions);
        Task<Dictionary<string, (Version version, string configVersion, InstalledNugetPackageInfo packageInfo)>> GetRequiredPackages();
    }
    class NugetPackagesInfoService:INugetPackagesInfoService
    {
        /// <summary>
        /// Passed through Version.Parse in GetRequiredPackages, so it must stay a parseable version
        /// string.
        /// </summary>
        private const string NotInstalledVersion = "0.0";
        private readonly ClientConfiguration _configuration;
        private readonly PackageLocationModifier _packageLocation;
 

        public NugetPackagesInfoService(ClientConfiguration configuration,PackageLocationModifier packageLocation)
        {
            _configuration = configuration??throw new ArgumentNullException(nameof(configuration));
            _packageLocation = packageLocation ?? throw new ArgumentNullException(nameof(packageLocation));
        }

        public async Task<Dictionary<string, IEnumerable<Version>>> GetFeedPackages(Func<string, Task<IEnumerable<Version>>> getPackageVersions)
        {
            var result = new Dictionary<string,IEnumerable<Version>>();
            foreach (PackageConfig packageConfig in _configuration.Packages)
            {
                try
                {
                    var versions = await getPackageVersions(packageConfig.Id);
                    // A null from the lookup leaves that id out of the result. If an id is listed
                    // twice, the later lookup's versions replace the earlier ones.
                    if (versions != null)
                        result[packageConfig.Id] = versions;
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine(e.Message);
                    // The exception is logged and rethrown, so one failing lookup ends the whole
                    // call and the versions gathered so far are lost.
                    throw;
                }
            }

            // The shortfall is only logged, so callers must cope with configured ids that are
            // missing from the returned dictionary.
            if (result.Count<_configuration.Packages.Count)
            {
                Debug.WriteLine("missing packages in feed from config");
            }

            return result;
        }

        public async Task<Dictionary<string, (Version version, string configVersion, InstalledNugetPackageInfo packageInfo)>> GetRequiredPackages()
        {
            // File checks and XML deserialization run on a worker task instead of the caller's
            // thread.
            var packages  = await Task.Factory.StartNew(() =>
            {
                var result = new List<(InstalledNugetPackageInfo packageInfo, string configVersion)>();
                foreach (PackageConfig packageConfig in _configuration.Packages)
                {
                    var path = Path.Combine(_packageLocation.GetPackageLocation(packageConfig),
                        string.Format(InstalledNugetPackageInfo.FileNameTemplate, packageConfig.Id));
                    if (!File.Exists(path))
                    {
                        // Example: a configured package "A" whose A.package.info is absent yields
                        // an entry with version "0.0" and A's configured version.
                        result.Add((new InstalledNugetPackageInfo(packageConfig.Id, NotInstalledVersion),packageConfig.Version));
                    }
                    else
                    {
                        using var fs = new FileStream(path, FileMode.Open);
                        // With namespaces off, elements are matched by their plain names. With no
                        // resolver, external resources referenced by the document are not fetched.
                        using var reader = new XmlTextReader(fs){Namespaces = false, XmlResolver = null};
                        var serializer = new XmlSerializer(typeof(InstalledNugetPackageInfo));

                        var packageInfo = (InstalledNugetPackageInfo)serializer.Deserialize(reader);
                        result.Add((packageInfo, packageConfig.Version));
                    }
                }

                return result;
            });
            // Keys come from the id read from each file, not the configured id. A repeated id
            // makes ToDictionary throw ArgumentException, and version text that Version.Parse
            // rejects throws FormatException.
            return packages.ToDictionary(p => p.packageInfo.Id, 
                p => (Version.Parse(p.packageInfo.Version),p.configVersion, p.packageInfo));
        }
    }
}

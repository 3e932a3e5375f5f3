using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ContentUpdater.Configurations;
using ContentUpdater.Services;

namespace ContentUpdater
{
    public static class ContentClientFactory
    {
        private static IVersionChecker VersionChecker = new DefaultVersionChecker();

        /// <summary>
        /// Create a new instane of <see cref="IContentClient"/>.
        /// </summary>
        /// <param name="configuration">The current configuration of the client.</param>
        /// <param name="contentDefaultDirectory">The default content directory. if null, will use ProgramData folder.</param>
        /// <returns>Instance of <see cref="IContentClient"/></returns>
        /// <exception cref="ArgumentNullException"><paramref name="configuration"/> is <c>null</c>.</exception>
        public static IContentClient CreateClient(ClientConfiguration configuration, DirectoryInfo contentDefaultDirectory = null)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            if (!string.IsNullOrWhiteSpace(contentDefaultDirectory?.FullName))
            {
                Path.GetFullPath(contentDefaultDirectory?.FullName);
            }

            var packageLocation = !string.IsNullOrWhiteSpace(contentDefaultDirectory?.FullName) ? 
                new PackageLocationModifier(contentDefaultDirectory?.FullName) : 
                new PackageLocationModifier(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
            
            IContentClient client;
            switch (GetNugetServerSupportedProtocolVersion(configuration.Source))
            {
                case 3:
                    client = new NugetV3ContentClient(configuration,
                        new BaGetter.Protocol.NuGetClient(configuration.Source),
                        VersionChecker,
                        new NugetPackagesInfoService(configuration, packageLocation),
                        new ExtractNugetPackagesService(),
                        new UninstallPackageService(packageLocation),
                        packageLocation);
                    break;
                default:
                    client = new NugetContentClient(configuration, VersionChecker,
                        new NugetServerConnection(configuration.Source),
                        new NugetPackagesInfoService(configuration, packageLocation),
                        new ExtractNugetPackagesService(), new UninstallPackageService(packageLocation), packageLocation);
                    break;
            }
            return client;
        }

        /// <summary>
        /// Creates a new instane of <see cref="IContentClient"/>, using 'Content.config' file as source configuration.
        /// </summary>
        /// <param name="contentDefaultDirectory">This default content directory. if null, will use ProgramData folder.</param>
        /// <returns>Instance of <see cref="IContentClient"/>.</returns>
        public static async Task<IContentClient> CreateClient(DirectoryInfo contentDefaultDirectory = null)
        {
            return await CreateClient("Content.config", contentDefaultDirectory);
        }

        /// <summary>
        /// Create a new instane of <see cref="IContentClient"/>.
        /// </summary>
        /// <param name="pathToConfiguration">The file system path to configuration file. The configuration file should be XML field.</param>
        /// <param name="contentDefaultDirectory">The default content directory. if null, will use ProgramData folder.</param>
        /// <returns>Instance of <see cref="IContentClient"/>.</returns>
        public static async Task<IContentClient> CreateClient(string pathToConfiguration, DirectoryInfo contentDefaultDirectory = null)
        {
            var config = await ReadConfiguration(pathToConfiguration);
            var packageLocation = !string.IsNullOrWhiteSpace(contentDefaultDirectory?.FullName) ? 
                new PackageLocationModifier(contentDefaultDirectory?.FullName) : 
                new PackageLocationModifier(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
            
            IContentClient client;
            switch (GetNugetServerSupportedProtocolVersion(config.Source))
            {
                case 3:
                    client = new NugetV3ContentClient(config, new BaGetter.Protocol.NuGetClient(config.Source),
                        VersionChecker, new NugetPackagesInfoService(config, packageLocation),
                        new ExtractNugetPackagesService(), new UninstallPackageService(packageLocation),
                        packageLocation);
                    break;
                default:
                    client = new NugetContentClient(config, VersionChecker,
                        new NugetServerConnection(config.Source),
                        new NugetPackagesInfoService(config, packageLocation),
                        new ExtractNugetPackagesService(), new UninstallPackageService(packageLocation), packageLocation);
                    break;
            }
            return client;
        }

        private static int GetNugetServerSupportedProtocolVersion(string nugetServerUrl) => 
            nugetServerUrl.Contains("/v3/") ? 3 : 2;

        private static Task<ClientConfiguration> ReadConfiguration(string path) =>
            Task.Factory.StartNew(() =>
            {
                using var stream = new FileStream(path, FileMode.Open, FileAccess.Read);
                return (ClientConfiguration)new XmlSerializer(typeof(ClientConfiguration)).Deserialize(stream);
            });
    }
}

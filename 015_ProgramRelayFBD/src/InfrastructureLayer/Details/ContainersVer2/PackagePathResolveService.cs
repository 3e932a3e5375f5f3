/*
 * Decides which folder holds the device, module and utility packages for the running product
 * version. Each getter builds two paths below the same version subfolder, one under the user
 * application data and one under the common application data. Resolve returns the first of them
 * that holds at least one .zip file anywhere below it, preferring the user path. When neither
 * holds one, the user path is returned even if that folder does not exist.
 */
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using System.Linq;
using System.IO;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2
{
    internal sealed class PackagePathResolveService : IPackagePathProvider
    {
        readonly string _applicationProductVersion = NativeMethods.ApplicationProductVersion;

        public string GetDevicePackagesPath()
        {
            var userPath = Path.Combine(Brand.Current.UserApplicationDataPath, _applicationProductVersion, "BinPackets\\PR");
            var commonPath = Path.Combine(Brand.Current.CommonApplicationDataPath, _applicationProductVersion, "BinPackets\\PR");
            return Resolve(userPath, commonPath);
        }

        public string GetModulePackagesPath()
        {
            var userPath = Path.Combine(Brand.Current.UserApplicationDataPath, _applicationProductVersion, "BinPackets\\Modules");
            var commonPath = Path.Combine(Brand.Current.CommonApplicationDataPath, _applicationProductVersion, "BinPackets\\Modules");
            return Resolve(userPath, commonPath);
        }

        public string GetUtilsPackagesPath()
        {
            var userPath = Path.Combine(Brand.Current.UserApplicationDataPath, _applicationProductVersion, "Utils");
            var commonPath = Path.Combine(Brand.Current.CommonApplicationDataPath, _applicationProductVersion, "Utils");
            return Resolve(userPath, commonPath);
        }

        private static string Resolve(string userPath, string commonPath)
        {
            // Example: the user folder exists but is empty, and the common folder holds a.zip in a
            // subfolder, so the common path is returned. If both hold zips, the user path wins. If
            // neither does, the user path is still returned, so callers never get null.
            if (ContainsPackages(userPath)) return userPath;
            else if (ContainsPackages(commonPath)) return commonPath;
            else return userPath;
        }

        private static bool ContainsPackages(string path)
        {
            // Exists is checked first because EnumerateFiles throws on a missing folder. Any stops
            // at the first match, so a large tree is not listed in full.
            return Directory.Exists(path) && Directory.EnumerateFiles(path, "*.zip", SearchOption.AllDirectories).Any();
        }
    }
}

/*
 * Restores add-on packages that the current application version has not installed, by copying them
 * from the add-on folders of older versions. Copy collects the older folders newest first and asks
 * a content client for each one's installed packages. For each package id it records the first
 * folder that has it. It then copies every recorded package into the current add-on directory and
 * grants the built-in Users group modify rights there.
 */
using ContentUpdater;
using ContentUpdater.Configurations;
using Jalmenex.General;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.AddOns
{
    public class CopyMissingPluginsService
    {
        private readonly IContentClient _currentVersionClient;

        public CopyMissingPluginsService(IContentClient currentVersionClient)
        {
            _currentVersionClient = currentVersionClient ?? throw new ArgumentNullException(nameof(currentVersionClient));
        }

        public async Task Copy()
        {
            // An UnauthorizedAccessException from any step ends Copy silently. Packages already
            // copied stay in place and the rest are not copied.
            try
            {
                var olderFoldersVersion = FindOlderVersionFolders();
                var installed = (await _currentVersionClient.InstalledPackages().WithAggregatedExceptions()).ToList();

                var comparer = new PackageIdComparer();
                var currVersionAvailableIds = _currentVersionClient.Configuration.Packages.Select(c => c.Id);
                // Configured ids that are not installed now. For example, configured {A,B,C} with
                // {A} installed gives {B,C}. Only these ids decide the early stop below.
                List<string> initiallyMissing = currVersionAvailableIds.Except(installed.Select(p => p.Id)).ToList();
                var packsToCopy = new Dictionary<string, string>();

                foreach (var dir in olderFoldersVersion)
                {
                    // With {B,C} missing, the loop stops once both are keys. If nothing was
                    // missing, it stops before reading any folder, yet the copy step still runs
                    // and grants access again.
                    if (AreEveryMissingPackagesFound(initiallyMissing, packsToCopy))
                    {
                        break;
                    }
                    
                    var olderVersionClient = ContentClientFactory.CreateClient((ClientConfiguration)_currentVersionClient.Configuration, dir);
                    var pluginsOlderVersion = await olderVersionClient.InstalledPackages();
                    // Packages are compared by Id only, so an older package whose id is installed
                    // now is skipped. Older packages that are absent from the current
                    // configuration can still be recorded and copied.
                    var missing = pluginsOlderVersion.Except(installed, comparer);
                    foreach (var package in missing)
                    {
                        // Folders come newest first, so the first folder holding an id wins. For
                        // example, a package present in both 3.1 and 2.9 is copied from 3.1.
                        if (packsToCopy.ContainsKey(package.Id))
                        {
                            continue;
                        }

                        packsToCopy[package.Id] = dir.FullName;
                    }
                }
            
                CopyMissingPackages(packsToCopy);
            }
            catch (UnauthorizedAccessException)
            {
                //ignored
            }
        }

        /// <summary>
        /// Returns the AddOn subfolders of version folders in the common application data path. A
        /// folder qualifies when its name parses as a Version and its major.minor is strictly below
        /// the running application's. With 3.2 running, "3.1" and "2.9.4" qualify, but "3.2.1" and
        /// "4.0" do not, and neither does a folder without an AddOn subfolder.
        /// </summary>
        private static IEnumerable<DirectoryInfo> FindOlderVersionFolders()
        {
            try
            {
                return Directory.GetDirectories(Brand.Current.CommonApplicationDataPath, "?.*")
                    .Where(d => Version.TryParse(Path.GetFileName(d), out var _))
                    .Where(d => new Version(NativeMethods.ApplicationVersion.Major, NativeMethods.ApplicationVersion.Minor) > new Version(Version.Parse(Path.GetFileName(d)).Major, Version.Parse(Path.GetFileName(d)).Minor))
                    .Where(d => Directory.Exists(Path.Combine(d, "AddOn")))
                    .OrderByDescending(d => Version.Parse(Path.GetFileName(d)))
                    .Select(d => new DirectoryInfo(Path.Combine(d, "AddOn")));
            }
            catch (DirectoryNotFoundException)
            {
                // A missing common application data path just means there are no older versions to
                // draw from.
                return Enumerable.Empty<DirectoryInfo>();
            }
        }

        private static bool AreEveryMissingPackagesFound(IEnumerable<string> initiallyMissing, Dictionary<string, string> found)
        {
            return !initiallyMissing.Except(found.Keys).Any();
        }

        private static void CopyMissingPackages(Dictionary<string, string> found)
        {
            foreach (var package in found)
            {
                var source = new DirectoryInfo(Path.Combine(package.Value, package.Key));
                var destPath = Path.Combine(NativeMethods.AddOnDirectoryFullPath, package.Key);
                source.DirectoryCopy(destPath, true);
            
                var destinationPackageInfo = Path.Combine(NativeMethods.AddOnDirectoryFullPath, package.Key + ".package.info");
                var sourcePackageInfo = Path.Combine(package.Value, package.Key + ".package.info");
                // The package.info file sits next to the package folder, not inside it, and
                // overwrites any copy at the destination.
                File.Copy(sourcePackageInfo, destinationPackageInfo, true);
            }

            GrantAccessToDirectory(NativeMethods.AddOnDirectoryFullPath);
        }

        private static void GrantAccessToDirectory(string fullPath)
        {
            try
            {
                var dInfo = new DirectoryInfo(fullPath);
                if (!dInfo.Exists)
                {
                    return;
                }

                var dSecurity = dInfo.GetAccessControl();
                // Gives the built-in Users group Modify rights on files and subfolders below this
                // folder. InheritOnly keeps the rule off the folder itself.
                dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinUsersSid, null),
                    System.Security.AccessControl.FileSystemRights.Modify, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                    System.Security.AccessControl.PropagationFlags.InheritOnly, System.Security.AccessControl.AccessControlType.Allow));
                dInfo.SetAccessControl(dSecurity);
            }
            catch (InvalidOperationException)
            {
                // Rethrown with a localized message that names the parent of the add-on directory,
                // not the add-on directory itself.
                throw new InvalidOperationException(string.Format(Resources.PluginAccessError, Path.GetDirectoryName(fullPath)));
            }
            catch (PlatformNotSupportedException)
            {
                // Folders have no access rules to add outside Windows; the folder keeps its rights.
            }
        }

        private class PackageIdComparer : IEqualityComparer<Package>
        {
            public bool Equals(Package x, Package y)
            {
                return x.Id == y.Id;
            }

            public int GetHashCode(Package package)
            {
                return package.Id.GetHashCode();
            }
        }
    }
}

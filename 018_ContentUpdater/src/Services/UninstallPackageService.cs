/*
 * Removes an installed package from disk: its package.info file and its install directory. Both
 * are found under the location the modifier returns for that package entry. The work runs on a
 * worker task, and each item is deleted only if present, so uninstalling a package that is not on
 * disk completes without error.
 */
using System.IO;
using System.Threading.Tasks;
using ContentUpdater.Configurations;

namespace ContentUpdater.Services
{
    public interface IUninstallPackageService
    {
        Task UninstallPackage(PackageConfig packageConfig);
    }

    class UninstallPackageService:IUninstallPackageService
    {
        private readonly PackageLocationModifier _packageLocation;

        public UninstallPackageService(PackageLocationModifier packageLocation)
        {
            _packageLocation = packageLocation;
        }

        public async Task UninstallPackage(PackageConfig packageConfig)
        {
            await Task.Factory.StartNew(() =>
            {
                var packageDescriptionPath = Path.Combine(_packageLocation.GetPackageLocation(packageConfig),
                    string.Format(InstalledNugetPackageInfo.FileNameTemplate, packageConfig.Id));

                if (File.Exists(packageDescriptionPath))
                    File.Delete(packageDescriptionPath);

                var packageDirPath = Path.Combine(_packageLocation.GetPackageLocation(packageConfig),
                    InstalledNugetPackageInfo.GetPackageInstallDirectory(packageConfig.Id));

                if (Directory.Exists(packageDirPath))
                    Directory.Delete(packageDirPath,true);
            });
        }
    }
}

/*
 * Installs a downloaded package archive into a package location. The archive is unpacked into a
 * scratch folder under the system temp path. Its nuspec file is copied out as the package.info
 * file, and the content and lib folders are merged into a directory named after the package id.
 * Access is then granted on the file and the directory. The finally block disposes the archive and
 * deletes the scratch folder even when a step fails.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using ContentUpdater.Configurations;

namespace ContentUpdater.Services
{
    public class ExtractNugetPackagesService : IExtractNugetPackagesService
    {
        private const string ContentLocation = "content";
        private const string LibLocation = "lib";
        public async Task ExtractNugetPackage(Stream data, string packageLocation, string packageId)
        {
            ZipArchive zip = new ZipArchive(data);
            // The scratch folder is named from the stream object's hash code.
            string tempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), data.GetHashCode().ToString());
            var tempDirContent = new DirectoryInfo(System.IO.Path.Combine(tempPath, ContentLocation));
            var tempDirLib = new DirectoryInfo(System.IO.Path.Combine(tempPath, LibLocation));
            // Both folders are created up front, so they exist for the copy steps even when the
            // archive has no content or lib entries.
            tempDirContent.Create();
            tempDirLib.Create();
            try
            {
                if (!Directory.Exists(packageLocation))
                    Directory.CreateDirectory(packageLocation);
                await Task.Factory.StartNew(() => zip.ExtractToDirectory(tempPath));
                var target = new DirectoryInfo(Path.Combine(packageLocation, packageId));
                var pluginDescriptionFilePath =
                    Path.Combine(packageLocation,
                        string.Format(InstalledNugetPackageInfo.FileNameTemplate, packageId));
                // Expects a file named after the package id with a .nuspec extension at the
                // archive root. The overwrite flag replaces an info file left by an earlier
                // install.
                await Task.Run(()=> File.Copy(System.IO.Path.Combine(tempPath, packageId + ".nuspec"), pluginDescriptionFilePath,true));
                await Task.Factory.StartNew(()=> tempDirContent.CopyAllTo(target));
                await Task.Factory.StartNew(() => tempDirLib.CopyAllTo(target));
                FileAccessControl.GrantAccessToFile(pluginDescriptionFilePath);
                FileAccessControl.GrantAccessToDirectory(target.FullName);
            }
            finally
            {
                zip.Dispose();
                Directory.Delete(tempPath, true);
            }
        }
    }
}

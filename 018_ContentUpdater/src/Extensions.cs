/*
 * Recursively copies a directory tree into a target, creating directories as needed and
 * overwriting files that already exist under the same name.
 */
using System.IO;

namespace ContentUpdater
{
    internal static class Extensions {
         public static void CopyAllTo(this DirectoryInfo source, DirectoryInfo target) {
             Directory.CreateDirectory(target.FullName);

             // Copy each file into the new directory.
             foreach (var fileInfo in source.GetFiles()) {
                 fileInfo.CopyTo(Path.Combine(target.FullName, fileInfo.Name), true);
             }

             // Copy each subdirectory using recursion.
             foreach (var diSourceSubDir in source.GetDirectories()) {
                 // If the subfolder already exists it is reused, so repeated copies merge into it.
                 var nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                 CopyAllTo(diSourceSubDir, nextTargetSubDir);
             }
         }
    }
}

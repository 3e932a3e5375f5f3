using System.IO;

namespace ProgramRelayFBD
{
    internal static class DirectoryInfoExtensions
    {
        /// <summary>
        /// Копирует файлы папки в другую папку, создавая её, с заменой существующих файлов;
        /// вложенные папки копируются, только если это задано.
        /// </summary>
        internal static void DirectoryCopy(this DirectoryInfo source, string destination, bool copySubDirectories)
        {
            if (!source.Exists)
            {
                throw new DirectoryNotFoundException(source.FullName);
            }
            Directory.CreateDirectory(destination);
            foreach (var file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(destination, file.Name), true);
            }
            if (!copySubDirectories)
            {
                return;
            }
            foreach (var directory in source.GetDirectories())
            {
                directory.DirectoryCopy(Path.Combine(destination, directory.Name), true);
            }
        }
    }
}

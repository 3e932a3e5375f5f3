namespace ContentUpdater
{
    using System.IO;
    using ContentUpdater.Configurations;

    /// <summary>
    /// Resolves a package's install folder against an optional base path.
    /// </summary>
    internal class PackageLocationModifier
    {
        private readonly string? _basePath;

        internal PackageLocationModifier(string? basePath)
        {
            _basePath = basePath;
        }
        
        /// <exception cref="System.ArgumentException">
        /// path was null.
        /// </exception>
        /// <exception cref="System.NotSupportedException">
        /// basePath contains a colon (":")  that is not part of a volume identifier (for example, "c:\").
        /// </exception>
        /// <exception cref="System.IO.PathTooLongException">
        /// The specified path, file name, or both exceed the system-defined maximum length.
        /// For example, for paths on Windows-based platforms, paths must be less than 248 characters, and file names must be less than 260 characters.
        /// </exception>
        internal string GetPackageLocation(PackageConfig config)
        {
            // A rooted InstallLocation makes Path.Combine ignore the base path. GetFullPath then
            // resolves "." and ".." parts, so base C:\data with ..\pkgs gives C:\pkgs.
            var path = _basePath == null ? config.InstallLocation : Path.Combine(_basePath, config.InstallLocation);
            return Path.GetFullPath(path);
        }
    }
}

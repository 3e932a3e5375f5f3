/*
 * Writes a project snapshot into a zip archive at a target path, and leaves any existing file
 * untouched until a checked archive is ready. SaveAsync creates the target folder and registers
 * with a temporary folder under the system temp path that all saves share. It then writes each
 * non-empty snapshot entry to its own temp file, keeps those files open as read streams while the
 * archive is compressed, and verifies the result. Only then is the archive moved or swapped into
 * place. A finally block closes and deletes every temp file and removes the shared folder once the
 * static count of running saves falls back to zero.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Details.Serialization
{
    public sealed class ProjectSnapshotSaveService : IProjectSnapshotSaveService
    {
        private const string TemporaryDirectoryName = "_backup_tmp";

        /// <summary>
        /// This lock is static, so it coordinates the counter and the creation and removal of the
        /// shared temp folder across every instance of the service.
        /// </summary>
        private static readonly object TemporaryDirectoryLock = new object();
        /// <summary>
        /// Counts the saves that have registered with the shared temp folder and not yet cleaned
        /// up. The folder is removed only when this returns to zero, so a save that finishes cannot
        /// delete it under another save that is still writing.
        /// </summary>
        private static int _activeSaveCount;

        public async Task SaveAsync(string targetFilePath, ProjectSnapshot projectSnapshot)
        {
            if (string.IsNullOrWhiteSpace(targetFilePath))
                throw new ArgumentException("Value cannot be null or whitespace", nameof(targetFilePath));

            if (projectSnapshot == null)
                throw new ArgumentNullException(nameof(projectSnapshot));

            // Path.GetDirectoryName gives an empty string for a bare name such as backup.zip and
            // null for a root such as C:\. Both are rejected with ArgumentException, so the target
            // path must include a folder.
            string targetDirectoryPath = GetTargetDirectoryPath(targetFilePath);
            EnsureTargetDirectoryExists(targetDirectoryPath);

            // This increments the shared counter, and the matching decrement is in the finally
            // block. Any step added between here and the try that can throw would leave the
            // counter above zero, so the shared folder would never be removed.
            string temporaryDirectoryPath = CreateTemporaryDirectory();
            // The 32-digit hex GUID prefix keeps the temp file names of concurrent saves in the
            // shared folder apart.
            string temporaryFilePrefix = Guid.NewGuid().ToString("N");
            string temporaryArchiveFilePath = CreateTemporaryArchiveFilePath(temporaryDirectoryPath, temporaryFilePrefix);

            // The list is created before the try, so the finally block can dispose whatever
            // entries were added before a failure.
            List<EntryFile> entryFiles = new List<EntryFile>();
            try
            {
                // Entries are written one after another in the order project, ST functions, ST
                // function blocks and visualization, which is also the order in which they are
                // added to the archive.
                await CreateEntryFilesAsync(entryFiles, projectSnapshot, temporaryDirectoryPath, temporaryFilePrefix).ConfigureAwait(false);
                await CompressArchiveAsync(entryFiles, temporaryArchiveFilePath).ConfigureAwait(false);
                // The archive is checked before the target is touched, so an empty or non-zip
                // result throws ProjectInvalidException and leaves the previous target file as it
                // was.
                ValidateArchive(temporaryArchiveFilePath);

                ReplaceTargetFile(temporaryArchiveFilePath, targetFilePath);
            }
            finally
            {
                CleanupTemporaryFiles(entryFiles, temporaryArchiveFilePath, temporaryDirectoryPath);
            }
        }

        private static string GetTargetDirectoryPath(string targetFilePath)
        {
            string targetDirectoryPath = Path.GetDirectoryName(targetFilePath);
            if (string.IsNullOrWhiteSpace(targetDirectoryPath))
                throw new ArgumentException("Value cannot be null or whitespace", nameof(targetFilePath));

            return targetDirectoryPath;
        }

        private static void EnsureTargetDirectoryExists(string targetDirectoryPath)
        {
            Directory.CreateDirectory(targetDirectoryPath);
        }

        private static string CreateTemporaryDirectory()
        {
            string temporaryDirectoryPath = Path.Combine(Path.GetTempPath(), TemporaryDirectoryName);
            lock (TemporaryDirectoryLock)
            {
                Directory.CreateDirectory(temporaryDirectoryPath);
                _activeSaveCount++;
            }

            return temporaryDirectoryPath;
        }

        private static string CreateTemporaryArchiveFilePath(string temporaryDirectoryPath, string temporaryFilePrefix)
        {
            return Path.Combine(temporaryDirectoryPath, $"~{temporaryFilePrefix}_archive.tmp");
        }

        private static async Task CreateEntryFilesAsync(ICollection<EntryFile> entryFiles, ProjectSnapshot projectSnapshot, string temporaryDirectoryPath, string temporaryFilePrefix)
        {
            entryFiles.Add(await CreateEntryFileAsync(projectSnapshot.ProjectEntry, temporaryDirectoryPath, temporaryFilePrefix).ConfigureAwait(false));
            entryFiles.Add(await CreateEntryFileAsync(projectSnapshot.StFunctionsEntry, temporaryDirectoryPath, temporaryFilePrefix).ConfigureAwait(false));
            entryFiles.Add(await CreateEntryFileAsync(projectSnapshot.StFunctionBlocksEntry, temporaryDirectoryPath, temporaryFilePrefix).ConfigureAwait(false));
            entryFiles.Add(await CreateEntryFileAsync(projectSnapshot.VisualizationEntry, temporaryDirectoryPath, temporaryFilePrefix).ConfigureAwait(false));
        }

        private static async Task CompressArchiveAsync(IEnumerable<EntryFile> entryFiles, string temporaryArchiveFilePath)
        {
            ZipEntryBuilder entriesBuilder = new ZipEntryBuilder();
            foreach (EntryFile entryFile in entryFiles)
                entryFile.AddEntryToBuilder(entriesBuilder);

            // Compression runs on a thread-pool thread so the caller is not blocked. It is given
            // CancellationToken.None, so it cannot be cancelled once started. The entry streams
            // stay open until cleanup disposes them.
            await Task.Run(() => Zipper.Compress(entriesBuilder.GetResult(), temporaryArchiveFilePath), CancellationToken.None).ConfigureAwait(false);
        }

        private static void ValidateArchive(string temporaryArchiveFilePath)
        {
            if (!File.Exists(temporaryArchiveFilePath) || new FileInfo(temporaryArchiveFilePath).Length == 0)
                throw new ProjectInvalidException("Autosave backup file is corrupted");

            if (!Zipper.IsZipped(temporaryArchiveFilePath))
                throw new ProjectInvalidException("Autosave backup file is corrupted");
        }

        private static void ReplaceTargetFile(string temporaryArchiveFilePath, string targetFilePath)
        {
            // With no existing target a move is enough. The temp archive no longer exists
            // afterwards, so the later cleanup finds nothing to delete.
            if (!File.Exists(targetFilePath))
            {
                File.Move(temporaryArchiveFilePath, targetFilePath);
                return;
            }

            // File.Replace needs the source and destination on the same volume, so it is used only
            // when the roots match. Passing null as the backup name keeps no copy of the old
            // target.
            if (AreOnSameVolume(temporaryArchiveFilePath, targetFilePath))
            {
                File.Replace(temporaryArchiveFilePath, targetFilePath, null, ignoreMetadataErrors: true);
                return;
            }

            // Across volumes the archive is copied over the target and then deleted, which leaves
            // the cleanup nothing to remove.
            File.Copy(temporaryArchiveFilePath, targetFilePath, overwrite: true);
            File.Delete(temporaryArchiveFilePath);
        }

        private static bool AreOnSameVolume(string sourcePath, string destinationPath)
        {
            // Only the root strings are compared, and case is ignored. For example, a temp path
            // under C:\Users and a target at c:\Projects\a.zip give roots C:\ and c:\, which
            // compare equal.
            string sourceVolume = Path.GetPathRoot(Path.GetFullPath(sourcePath));
            string destinationVolume = Path.GetPathRoot(Path.GetFullPath(destinationPath));

            return string.Equals(sourceVolume, destinationVolume, StringComparison.OrdinalIgnoreCase);
        }

        private static void CleanupTemporaryFiles(IEnumerable<EntryFile> entryFiles, string temporaryArchiveFilePath, string temporaryDirectoryPath)
        {
            // Disposing an entry closes its read stream and then deletes its temp file. Empty
            // entries hold neither, so disposing them does nothing.
            foreach (EntryFile entryFile in entryFiles)
                entryFile.Dispose();

            DeleteFileIfExists(temporaryArchiveFilePath);
            lock (TemporaryDirectoryLock)
            {
                // The decrement happens under the same lock that guards folder creation. A save
                // starting on another thread therefore either finds the folder still in place or
                // creates it again after it has been deleted.
                _activeSaveCount--;
                // Deletion also requires the folder to be empty, so any file still in it keeps the
                // folder in place.
                if (_activeSaveCount == 0)
                    DeleteDirectoryIfExists(temporaryDirectoryPath);
            }
        }

        /// <summary>
        /// Creates an entry for archive serializing in a temporary file with a given prefix.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="temporaryDirectoryPath">The temporary directory.</param>
        /// <param name="temporaryFilePrefix">The prefix added to created file name.</param>
        /// <returns>The file with serialized entry.</returns>
        /// <exception cref="ArgumentNullException">Thrown if entry is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">Thrown if temporaryDirectoryPath is null or white space.</exception>
        /// <exception cref="ArgumentException">Thrown if temporaryFilePrefix is null or white space.</exception>
        private static async Task<EntryFile> CreateEntryFileAsync(ProjectSnapshotEntry entry, string temporaryDirectoryPath, string temporaryFilePrefix)
        {
            if (entry == null)
                throw new ArgumentNullException(nameof(entry));

            if (string.IsNullOrWhiteSpace(temporaryDirectoryPath))
                throw new ArgumentException("Value cannot be null or whitespace", nameof(temporaryDirectoryPath));

            if (string.IsNullOrWhiteSpace(temporaryFilePrefix))
                throw new ArgumentException("Value cannot be null or whitespace", nameof(temporaryFilePrefix));

            // An empty entry yields a placeholder with no file or stream. It is skipped when the
            // archive is built and needs no cleanup.
            if (entry.IsEmpty) { return EntryFile.AsEmpty(); }

            // For a prefix p and an entry named n, the file is ~p_n.tmp in the shared temp folder.
            var temporaryFilePath = Path.Combine(temporaryDirectoryPath, $"~{temporaryFilePrefix}_{entry.Name}.tmp");
            EntryFile entryFile = null;
            try
            {
                await CreateTemporaryFileAsync(temporaryFilePath, entry.Data).ConfigureAwait(false);

                entryFile = EntryFile.FromFileName(entry.Name, temporaryFilePath);
                return entryFile;
            }
            finally
            {
                // entryFile is still null only if writing or reopening the file threw, so the
                // partial file is deleted here. On success the returned EntryFile takes over the
                // file and deletes it on Dispose.
                if (entryFile == null)
                    DeleteFileIfExists(temporaryFilePath);
            }
        }

        /// <summary>
        /// The write stream uses FileShare.None and is closed when this method returns, which is
        /// before FromFileName reopens the file for reading.
        /// </summary>
        private static async Task CreateTemporaryFileAsync(string temporaryFilePath, ReadOnlyMemory<byte> data)
        {
            using FileStream temporaryFileStream = new FileStream(
                temporaryFilePath,
                FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.Asynchronous);

            // The memory is copied into an array so that the byte[] overload of WriteAsync can be
            // used.
            var bytes = data.ToArray();
            await temporaryFileStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
            await temporaryFileStream.FlushAsync().ConfigureAwait(false);
        }

        private static void DeleteFileIfExists(string filePath)
        {
            if (File.Exists(filePath))
                File.Delete(filePath);
        }

        private static void DeleteDirectoryIfExists(string directoryPath)
        {
            // The folder is deleted without recursion, and only when it is empty.
            if (Directory.Exists(directoryPath) && !Directory.EnumerateFileSystemEntries(directoryPath).Any())
                Directory.Delete(directoryPath);
        }

        /// <summary>
        /// Owns one temp file and the read stream open on it. A placeholder with all fields null
        /// stands for an empty snapshot entry.
        /// </summary>
        private sealed class EntryFile : IDisposable
        {
            private readonly string _entryName;
            private readonly string _filePath;
            private readonly Stream _stream;

            private EntryFile(string entryName, string filePath, Stream stream)
            {
                _entryName = entryName;
                _filePath = filePath;
                _stream = stream;
            }

            internal static EntryFile AsEmpty()
                => new EntryFile(null, null, null);

            internal static EntryFile FromFileName(string entryName, string filePath)
            {
                if (string.IsNullOrWhiteSpace(entryName))
                    throw new ArgumentException("Value cannot be null or whitespace", nameof(entryName));

                if (string.IsNullOrWhiteSpace(filePath))
                    throw new ArgumentException("Value cannot be null or whitespace", nameof(filePath));

                return new EntryFile(entryName, filePath, File.OpenRead(filePath));
            }

            internal void AddEntryToBuilder(ZipEntryBuilder builder)
            {
                if (builder == null)
                    throw new ArgumentNullException(nameof(builder));

                if (_stream == null)
                    return;

                builder.AddEntry(_entryName, _stream);
            }

            public void Dispose()
            {
                // The stream is closed before the file is deleted because the file is still open
                // through that stream.
                _stream?.Dispose();

                if (_filePath != null)
                    DeleteFileIfExists(_filePath);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Packs named entries into a zip archive and unpacks them.
    /// </summary>
    public static class Zipper
    {
        /// <summary>
        /// Each entry stream is read from its start.
        /// </summary>
        public static byte[] Compress(IEnumerable<ZipEntryBuilder.Entry> entries)
        {
            using (var result = new MemoryStream())
            {
                Compress(entries, result);
                return result.ToArray();
            }
        }

        /// <summary>
        /// Writes the archive into the file, replacing it when it is there.
        /// </summary>
        public static void Compress(IEnumerable<ZipEntryBuilder.Entry> entries, string archiveFileName)
        {
            using (var file = File.Create(archiveFileName))
            {
                Compress(entries, file);
            }
        }

        private static void Compress(IEnumerable<ZipEntryBuilder.Entry> entries, Stream destination)
        {
            using (var archive = new ZipArchive(destination, ZipArchiveMode.Create, true))
            {
                foreach (var entry in entries)
                {
                    using (var entryStream = archive.CreateEntry(entry.Name).Open())
                    {
                        if (entry.Content.CanSeek)
                            entry.Content.Seek(0, SeekOrigin.Begin);
                        entry.Content.CopyTo(entryStream);
                    }

                    if (entry.CloseContent)
                        entry.Content.Dispose();
                }
            }
        }

        /// <summary>
        /// Copies the named entry of the archive into the destination and rewinds it. The archive
        /// is read from its start and left open. Throws when there is no such entry.
        /// </summary>
        public static void Decompress(Stream archiveStream, Stream destination, string entryName)
        {
            if (archiveStream.CanSeek)
                archiveStream.Seek(0, SeekOrigin.Begin);

            using (var archive = new ZipArchive(archiveStream, ZipArchiveMode.Read, true))
            {
                var entry = archive.GetEntry(entryName) ?? throw new InvalidOperationException(entryName);
                using (var entryStream = entry.Open())
                {
                    entryStream.CopyTo(destination);
                }
            }

            if (destination.CanSeek)
                destination.Seek(0, SeekOrigin.Begin);
        }

        /// <summary>
        /// Content of the named entry of the archive file, or null when it has no such entry.
        /// </summary>
        public static byte[] ExtractEntry(string entryName, string archiveFileName)
        {
            using (var archive = ZipFile.OpenRead(archiveFileName))
            {
                var entry = archive.GetEntry(entryName);
                if (entry == null)
                    return null;

                using (var entryStream = entry.Open())
                using (var content = new MemoryStream())
                {
                    entryStream.CopyTo(content);
                    return content.ToArray();
                }
            }
        }

        /// <summary>
        /// Writes the named entry of the archive file into the directory under its own name;
        /// false when the archive has no such entry.
        /// </summary>
        public static bool TryExtractEntryToDirectory(string entryName, string archiveFileName, string directory)
        {
            using (var archive = ZipFile.OpenRead(archiveFileName))
            {
                var entry = archive.GetEntry(entryName);
                if (entry == null)
                    return false;

                ExtractEntryToDirectory(entry, directory);
                return true;
            }
        }

        /// <summary>
        /// Writes every entry of the archive file into the directory, replacing files that are
        /// there.
        /// </summary>
        public static void ExtractToDirectory(string directory, string archiveFileName)
        {
            using (var archive = ZipFile.OpenRead(archiveFileName))
            {
                foreach (var entry in archive.Entries)
                {
                    ExtractEntryToDirectory(entry, directory);
                }
            }
        }

        public static bool ContainsEntry(string archiveFileName, string entryName)
        {
            using (var stream = File.OpenRead(archiveFileName))
            {
                return ContainsEntry(stream, entryName);
            }
        }

        /// <summary>
        /// The archive is read from its start and left open.
        /// </summary>
        public static bool ContainsEntry(Stream archiveStream, string entryName)
        {
            if (archiveStream.CanSeek)
                archiveStream.Seek(0, SeekOrigin.Begin);

            using (var archive = new ZipArchive(archiveStream, ZipArchiveMode.Read, true))
            {
                return archive.GetEntry(entryName) != null;
            }
        }

        /// <summary>
        /// True when the file starts with the signature of a zip archive.
        /// </summary>
        public static bool IsZipped(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                return IsZipped(stream);
            }
        }

        /// <summary>
        /// True when the stream starts with the signature of a zip archive; it is read from its
        /// start and rewound.
        /// </summary>
        public static bool IsZipped(Stream stream)
        {
            if (stream.CanSeek)
                stream.Seek(0, SeekOrigin.Begin);
            var signature = new byte[4];
            var result = stream.Read(signature, 0, 4) == 4 && signature.SequenceEqual(new byte[] { 0x50, 0x4B, 0x03, 0x04 });
            if (stream.CanSeek)
                stream.Seek(0, SeekOrigin.Begin);
            return result;
        }

        private static void ExtractEntryToDirectory(ZipArchiveEntry entry, string directory)
        {
            var path = Path.GetFullPath(Path.Combine(directory, entry.FullName));
            if (!path.StartsWith(Path.GetFullPath(directory), StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException(entry.FullName);

            // Entries that end with a separator are directories.
            if (string.IsNullOrEmpty(entry.Name))
            {
                Directory.CreateDirectory(path);
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            entry.ExtractToFile(path, true);
        }
    }
}

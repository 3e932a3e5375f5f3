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
        public static IReadOnlyCollection<byte> Compress(IEnumerable<KeyValuePair<string, Stream>> entries)
        {
            using (var result = new MemoryStream())
            {
                using (var archive = new ZipArchive(result, ZipArchiveMode.Create, true))
                {
                    foreach (var entry in entries)
                    {
                        using (var entryStream = archive.CreateEntry(entry.Key).Open())
                        {
                            if (entry.Value.CanSeek)
                                entry.Value.Seek(0, SeekOrigin.Begin);
                            entry.Value.CopyTo(entryStream);
                        }
                    }
                }

                return result.ToArray();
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
        /// True when the file starts with the signature of a zip archive.
        /// </summary>
        public static bool IsZipped(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                var signature = new byte[4];
                return stream.Read(signature, 0, 4) == 4 && signature.SequenceEqual(new byte[] { 0x50, 0x4B, 0x03, 0x04 });
            }
        }
    }
}

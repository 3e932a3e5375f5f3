using System.IO;
using System.Text.RegularExpressions;
using Compression = System.IO.Compression;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
    /// <summary>
    /// ZIP архив файла функции или функционального блока ST.
    /// </summary>
    public sealed class ZipArchive : IZipArchive
    {
        /// <summary>
        /// The entries are copied one after another in the order of the archive; the output is
        /// rewound after them.
        /// </summary>
        public void Decompress(Stream archiveStream, Stream outputStream, string entryPattern)
        {
            if (archiveStream.CanSeek)
            {
                archiveStream.Seek(0, SeekOrigin.Begin);
            }

            var regex = new Regex(entryPattern);
            using (var archive = new Compression.ZipArchive(archiveStream, Compression.ZipArchiveMode.Read, true))
            {
                foreach (var entry in archive.Entries)
                {
                    if (!regex.IsMatch(entry.FullName))
                    {
                        continue;
                    }

                    using (var entryStream = entry.Open())
                    {
                        entryStream.CopyTo(outputStream);
                    }
                }
            }

            if (outputStream.CanSeek)
            {
                outputStream.Seek(0, SeekOrigin.Begin);
            }
        }
    }
}

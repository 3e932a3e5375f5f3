/*
 * Reads the MinRequiredVersion entry of a zip archive stream as text. It returns null when the
 * archive has no such entry; otherwise it decompresses the entry into memory and reads it to the
 * end.
 */
using System.IO;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters

{
    internal sealed class MinRequiredVersionReader :
        IMinRequiredVersionReader
    {
        public async Task<string> ReadVersion(Stream archiveStream)
        {
            using var memoryStream = new MemoryStream();

            if (!Zipper.ContainsEntry(archiveStream, "MinRequiredVersion"))
            {
                return null;
            }

            Zipper.Decompress(archiveStream, memoryStream, "MinRequiredVersion");

            using var streamReader = new StreamReader(memoryStream);

            return await streamReader.ReadToEndAsync();
        }
    }
}

/*
 * Writes bytes to a file, creating it or truncating an existing one.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters;

namespace Jalmenex.DeviceTemplates.InfrastructureLayer.Details
{
    public sealed class WriteDataToFileService : IWriteDataToFileService
    {
        public async Task Write(IEnumerable<byte> data, string fileName)
        {
            using var fs = new FileStream(fileName, FileMode.Create);
            // The byte sequence is first copied into an array, then streamed to the file
            // asynchronously.
            using var memory = new MemoryStream(data.ToArray());
            await memory.CopyToAsync(fs);
        }
    }
}

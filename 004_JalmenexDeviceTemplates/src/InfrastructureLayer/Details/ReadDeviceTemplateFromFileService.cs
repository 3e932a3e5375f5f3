/*
 * Loads each named file fully into memory, in the given order, after Zipper.IsZipped confirms that
 * it is a zip.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters;
using Jalmenex.ExternalInterfaces;
using System;

namespace Jalmenex.DeviceTemplates.InfrastructureLayer.Details
{
    public sealed class ReadDeviceTemplateFromFileService : IReadDeviceTemplateFromFileService
    {
        public async Task<IEnumerable<byte[]>> Read(string[] fileNames)
        {
            var result = new List<byte[]>();

            foreach (var fileName in fileNames)
            {
                // Files are read one after another. The first file that fails the zip check stops
                // the whole read with InvalidOperationException, and no partial result is
                // returned.
                result.Add((await ReadFile(fileName)).ToArray());
            }

            return result.ToList();
        }

        static async Task<byte[]> ReadFile(string fileName)
        {
            if (!Zipper.IsZipped(fileName))
            {
                throw new InvalidOperationException();
            }

            using var stream = File.OpenRead(fileName);
            using var memory = new MemoryStream();
            await stream.CopyToAsync(memory);
            return memory.ToArray();
        }
    }
}

/*
 * Writes either raw bytes or lines of text to a file, creating the file or overwriting an existing
 * one.
 */
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer
{
    internal sealed class WriteDataToFileService : IWriteDataToFileService
    {
        public async Task WriteAsync(byte[] data, string fileName)
        {
            using var file = File.Create(fileName);
            await file.WriteAsync(data, 0, data.Length);
        }

        public async Task WriteAsync(IEnumerable<string> strings, string fileName)
        {
            using var file = File.Create(fileName);
            // Text is encoded in code page 1251. Each string, including the last, is followed by
            // the writer's newline.
            using var writer = new StreamWriter(file, Encoding.GetEncoding(1251));
            foreach (var str in strings)
            {
                await writer.WriteLineAsync(str);
            }
        }
    }
}

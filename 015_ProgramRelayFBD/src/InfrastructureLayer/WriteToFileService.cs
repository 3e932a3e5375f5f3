/*
 * Writes bytes, a stream's contents or lines of text to a file through asynchronous file streams.
 * Byte and stream writes always create or overwrite the file. Text lines go through one helper
 * that either creates or appends, writing each string followed by a line terminator in code page
 * 1251.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using FileOptions = System.IO.FileOptions;

namespace ProgramRelayFBD.InfrastructureLayer
{
    internal sealed class WriteToFileService : IWriteToFileService
    {
        public async Task WriteAsync(byte[] data, string fileName)
        {
            using var file = new FileStream(fileName,
                System.IO.FileMode.Create, FileAccess.Write, System.IO.FileShare.Write, 4096, FileOptions.Asynchronous);
            
            // The whole array is written in a single call.
            await file.WriteAsync(data, 0, data.Length).ConfigureAwait(false);
        }

        public async Task WriteAsync(IEnumerable<string> strings, string fileName)
        {
            await WriteCoreAsync(strings, fileName, System.IO.FileMode.Create).ConfigureAwait(false);
        }

        public async Task WriteFromStream(Stream stream, string fileName)
        {
            using var fileStream = new FileStream(fileName,
                System.IO.FileMode.Create, FileAccess.Write, System.IO.FileShare.Write, 4096, FileOptions.Asynchronous);

            // Rewinding a seekable stream ensures content already read is still copied; a
            // non-seekable stream is copied from its current position.
            if (stream.CanSeek)
                stream.Seek(0, SeekOrigin.Begin);

            await stream.CopyToAsync(fileStream).ConfigureAwait(false);
        }

        public async Task AppendAsync(IEnumerable<string> strings, string fileName)
        {
            await WriteCoreAsync(strings, fileName, System.IO.FileMode.Append).ConfigureAwait(false);
        }

        private async Task WriteCoreAsync(IEnumerable<string> strings, string fileName, System.IO.FileMode mode)
        {
            using var file = new FileStream(fileName,
                mode, FileAccess.Write, System.IO.FileShare.Write, 4096, FileOptions.Asynchronous);
            // The writer is disposed before the file stream, so buffered text is flushed into the
            // file before it closes.
            using var writer = new StreamWriter(file, Encoding.GetEncoding(1251));
            foreach (var value in strings)
            {
                await writer.WriteLineAsync(value).ConfigureAwait(false);
            }
        }
    }
}

/*
 * Asynchronous file output from a byte array, a sequence of lines or a stream, plus appending
 * lines. Every method takes the data first and the file name last, the reverse of
 * IReadFromFileService.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IWriteToFileService
{
    Task WriteAsync(byte[] data, string fileName);
    Task WriteAsync(IEnumerable<string> strings, string fileName);
    Task WriteFromStream(Stream stream, string fileName);
    Task AppendAsync(IEnumerable<string> strings, string fileName);
}

/*
 * Holds the bytes to be written together with the file name they go under, both set once at
 * construction.
 */
namespace ProgramRelayFBD.ApplicationLayer;

public class ExportToFileCommandResult
{
    public string FileName { get; }
    public ReadOnlyMemory<byte> Buffer { get; }

    public ExportToFileCommandResult(ReadOnlyMemory<byte> buffer, string fileName)
    {
        Buffer = buffer;
        FileName = fileName;
    }
}

/*
 * Holds the path of the file to import.
 */
namespace ProgramRelayFBD.ApplicationLayer.Importing
{
    public sealed class ImportFromFileRequest
    {
        public string FileName { get; }

        public ImportFromFileRequest(string fileName)
        {
            FileName = fileName;
        }
    }
}

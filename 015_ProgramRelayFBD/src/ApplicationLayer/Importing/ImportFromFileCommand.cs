/*
 * Pairs an open stream with the extension that tells the processor the data format.
 */
using System.IO;

namespace ProgramRelayFBD.ApplicationLayer.Importing
{
    public class ImportFromFileCommand
    {
        public Stream FileStream { get; }
        public string FileExtension { get; }
        public ImportFromFileCommand(Stream fileStream, string fileExtension)
        {
            FileStream = fileStream;
            FileExtension = fileExtension;
        }
    }
}

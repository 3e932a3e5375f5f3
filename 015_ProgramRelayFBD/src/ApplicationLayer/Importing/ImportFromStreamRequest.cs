using System.IO;

namespace ProgramRelayFBD.ApplicationLayer.Importing
{
    /// <summary>
    /// The extension chooses how the stream is imported.
    /// </summary>
    public sealed class ImportFromStreamRequest
    {
        public Stream ComponentStream { get; }

        /// <summary>
        /// Расширение файла должно быть в виде ".xxx"
        /// </summary>
        public string FileExtension { get; }

        /// <param name="componentStream">Поток с данными компонента</param>
        /// <param name="fileExtension">Расширение файла должно быть в виде ".xxx"</param>
        public ImportFromStreamRequest(Stream componentStream, string fileExtension)
        {
            // The stream is kept as given; this request does not read or dispose it.
            ComponentStream = componentStream;
            FileExtension = fileExtension;
        }
    }
}

using System.IO;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// The comments below state each method disposes its source stream, so callers must not use it
    /// afterwards.
    /// </summary>
    public interface IEncryptor
    {
        /// <summary>
        /// Уничтожает входящий stream
        /// </summary>
        void Encrypt(Stream inputStream, Stream outputStream);
        /// <summary>
        /// Уничтожает encryptedStream
        /// </summary>
        void Decrypt(Stream encryptedStream, Stream outputStream);
    }
}

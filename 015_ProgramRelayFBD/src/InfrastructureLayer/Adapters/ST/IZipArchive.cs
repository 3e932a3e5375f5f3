using System.IO;
using System.Text.RegularExpressions;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
    /// <summary>
    /// ZIP архив
    /// </summary>
    public interface IZipArchive
    {
        /// <summary>
        /// Распаковывает файлы, соответствующие шаблону, из архива в целевой поток
        /// </summary>
        /// <param name="archiveStream">Поток, содержащий сжатый файл</param>
        /// <param name="outputStream">Поток, в котором будут сохранены распакованные файлы</param>
        /// <param name="entryPattern">Образец существующих имен файлов в архиве в формате <see cref="Regex"/></param>
        void Decompress(Stream archiveStream, Stream outputStream, string entryPattern);
    }
}

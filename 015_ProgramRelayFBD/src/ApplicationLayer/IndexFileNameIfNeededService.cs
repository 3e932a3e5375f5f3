using System;
using System.IO;

namespace ProgramRelayFBD.ApplicationLayer
{
    /// <summary>
    /// Gives a file a name that no file in its folder has yet: the name itself when it is free,
    /// else the name with the first free index, e.g. "name_1.ext", "name_2.ext".
    /// </summary>
    public sealed class IndexFileNameIfNeededService : InfrastructureLayer.Adapters.IIndexFileNameIfNeededService
    {
        public string Index(string fileName)
        {
            var directoryName = Path.GetDirectoryName(fileName) ?? throw new InvalidOperationException();
            var name = Path.GetFileNameWithoutExtension(fileName);
            var extension = Path.GetExtension(fileName);

            var result = fileName;
            for (var index = 1; File.Exists(result); index++)
            {
                result = Path.Combine(directoryName, $"{name}_{index}{extension}");
            }
            return result;
        }
    }
}

using System.Collections.Generic;
using System.IO;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Collects named entries for Zipper.Compress.
    /// </summary>
    public sealed class ZipEntryBuilder
    {
        private readonly List<KeyValuePair<string, Stream>> _entries = new List<KeyValuePair<string, Stream>>();

        public ZipEntryBuilder AddEntry(string name, Stream content)
        {
            _entries.Add(new KeyValuePair<string, Stream>(name, content));
            return this;
        }

        public IReadOnlyList<KeyValuePair<string, Stream>> GetResult()
        {
            return _entries;
        }
    }
}

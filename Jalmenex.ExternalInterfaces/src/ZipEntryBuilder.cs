using System.Collections.Generic;
using System.IO;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Collects named entries for Zipper.Compress.
    /// </summary>
    public sealed class ZipEntryBuilder
    {
        private readonly List<Entry> _entries = new List<Entry>();

        public ZipEntryBuilder AddEntry(string name, Stream content)
        {
            return AddEntry(name, content, false);
        }

        /// <summary>
        /// With closeContent the stream is closed as soon as Zipper.Compress has written it;
        /// otherwise the caller closes it.
        /// </summary>
        public ZipEntryBuilder AddEntry(string name, Stream content, bool closeContent)
        {
            _entries.Add(new Entry(name, content, closeContent));
            return this;
        }

        public IReadOnlyList<Entry> GetResult()
        {
            return _entries;
        }

        public sealed class Entry
        {
            internal Entry(string name, Stream content, bool closeContent)
            {
                Name = name;
                Content = content;
                CloseContent = closeContent;
            }

            public string Name { get; }

            public Stream Content { get; }

            public bool CloseContent { get; }
        }
    }
}

// Stand-in for BaGetter.Protocol (not served by the registry): one search hit as ContentUpdater
// reads it.
namespace BaGetter.Protocol.Models
{
    using System.Collections.Generic;

    public class SearchResult
    {
        public string PackageId { get; set; }
        public string Version { get; set; }
        public IReadOnlyList<string> Tags { get; set; }
    }
}

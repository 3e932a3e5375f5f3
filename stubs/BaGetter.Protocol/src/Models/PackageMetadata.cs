// Stand-in for BaGetter.Protocol (not served by the registry): the package metadata model that
// ContentUpdater reads.
namespace BaGetter.Protocol.Models
{
    public class PackageMetadata
    {
        public string PackageId { get; set; }
        public string Version { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string PackageContentUrl { get; set; }
    }
}

/*
 * Read-only view of a package entry: its id and requested version.
 */
using System.Xml.Serialization;

namespace ContentUpdater.Configurations
{
    public interface IPackageConfig
    {
        string Id { get; }
        string Version { get; }
    }
}

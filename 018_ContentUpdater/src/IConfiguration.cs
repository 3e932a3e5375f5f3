/*
 * Configuration contract: the tags and package entries a client works with.
 */
using System.Collections.Generic;
using ContentUpdater.Configurations;

namespace ContentUpdater
{
    public interface IConfiguration
    {
        IEnumerable<string> Tags { get; }

        IEnumerable<IPackageConfig> Packages { get; }

    }
}

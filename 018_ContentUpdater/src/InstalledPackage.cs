/*
 * An immutable id and version pair with value equality: ids compare by ordinal, case-sensitive
 * string equality, versions by Version equality, and the hash XORs both.
 */
using System;

namespace ContentUpdater
{
    public class InstalledPackage
    {
        internal InstalledPackage(string id, Version version)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
            Version = version ?? throw new ArgumentNullException(nameof(version));
        }

        public string Id { get; }

        public Version Version { get; }

        public override bool Equals(object obj) =>
            obj is InstalledPackage installedPackage2 &&
            Id == installedPackage2.Id &&
            Version == installedPackage2.Version;

        public override int GetHashCode() => Id.GetHashCode() ^ Version.GetHashCode();
    }
}

/*
 * Describes one package version, built from a feed entry, from explicit metadata values or from
 * installed package info. Equality and hashing use id and version only, so equal Packages collapse
 * when grouped or used as keys.
 */
namespace ContentUpdater
{
    using System;
    using ContentUpdater.Configurations;

    public class Package
    {

        public string Id { get; }
        public Version Version { get; }
        public string Description { get; }
        public string Title { get; }
        internal string DownloadUrl { get; }

        internal Package(feedEntry entry)
        {
            Id = entry.title.Value;
            Title = entry.properties.Title.Value;
            // Version.Parse needs two to four numeric parts, so a version text with a prerelease
            // suffix throws FormatException.
            Version = Version.Parse(entry.properties.NormalizedVersion);
            Description = entry.properties.Description;
            DownloadUrl = entry.content.src;
        }

        internal Package(string id, string title, string version, string description, string url)
        {
            Id = id;
            Title = title;
            Version = Version.Parse(version);
            Description = description;
            DownloadUrl = url;
        }

        /// <summary>
        /// A missing title falls back to the id and a missing description to empty. Installed
        /// packages have no download URL.
        /// </summary>
        internal Package(InstalledNugetPackageInfo info)
        {
            Id = info.Id;
            Title = info.Title ?? info.Id;
            Version = Version.Parse(info.Version);
            Description = info.Description ?? string.Empty;
            DownloadUrl = string.Empty;
        }

        public override bool Equals(object? obj)
        {
            var other = obj as Package;
            // Version equality counts undefined parts, so 1.0 and 1.0.0 are different packages.
            return other != null && Id == other.Id && Version == other.Version;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode() ^ Version.GetHashCode();
        }
    }
}

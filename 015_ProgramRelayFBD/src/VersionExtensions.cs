using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Comparisons of the program's version with the version text that the update server offers;
    /// an empty or unreadable text offers nothing newer.
    /// </summary>
    internal static class VersionExtensions
    {
        /// <summary>
        /// True when the offered version is a newer release: its major and minor parts are greater.
        /// </summary>
        public static bool IsLessByMajorMinor(this Version version, string offered)
        {
            return Version.TryParse(offered, out var other) &&
                   new Version(version.Major, version.Minor) < new Version(other.Major, other.Minor);
        }

        /// <summary>
        /// True when the offered version is a newer build of a release: its build and revision
        /// parts are greater.
        /// </summary>
        public static bool IsLessByBuildRevision(this Version version, string offered)
        {
            return Version.TryParse(offered, out var other) &&
                   (version.Build < other.Build || (version.Build == other.Build && version.Revision < other.Revision));
        }
    }
}

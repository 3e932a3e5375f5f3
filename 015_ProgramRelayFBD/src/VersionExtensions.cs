using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Comparisons of the program's version with the versions that the update server offers.
    /// </summary>
    internal static class VersionExtensions
    {
        /// <summary>
        /// True when the other version is a newer release: its major and minor parts are greater.
        /// </summary>
        public static bool IsLessByMajorMinor(this Version version, Version other)
        {
            return new Version(version.Major, version.Minor) < new Version(other.Major, other.Minor);
        }

        /// <summary>
        /// True when the other version is a newer build of a release: its build and revision parts
        /// are greater.
        /// </summary>
        public static bool IsLessByBuildRevision(this Version version, Version other)
        {
            return version.Build < other.Build || (version.Build == other.Build && version.Revision < other.Revision);
        }
    }
}

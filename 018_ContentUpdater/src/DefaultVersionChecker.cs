/*
 * Resolves wildcard version patterns such as 5.4.* against lists of versions. A pattern is widened
 * into an upper-bound Version by turning each star and each missing part into 65535. That bound
 * caps the highest candidate, and its non-wildcard parts must also match exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static System.Convert;

namespace ContentUpdater
{
    internal class DefaultVersionChecker : IVersionChecker
    {
        public Version SelectMaxValidVersion(string pattern, IEnumerable<Version> versions)
        {
            var orderdVersions = versions.OrderBy(item => item).ToList();
            // Only patterns containing a star are accepted and an empty list is rejected; the lone
            // star takes the highest version outright.
            if (!pattern.Contains('*')) throw new ArgumentException(nameof(pattern));
            if (!orderdVersions.Any()) throw new ArgumentException(nameof(versions));
            if (pattern == "*") return orderdVersions.Max();
            var maxVersion = PatternToMaxVersion(pattern);
            // Last throws InvalidOperationException when no version is at or below the bound. For
            // 5.4.* with feed 5.3.9 and 6.0, the bound is 5.4.65535.65535 and Last picks 5.3.9;
            // the minor 3 differs from 4, so the next check throws.
            var result = orderdVersions.Last(ver => ver <= maxVersion);
            if (!IsVersionEqualOrHigher(maxVersion, result))
            {
                throw new InvalidOperationException("feed version are lower");
            }
            return result;
        }

        public bool IsValidVersionByPattern(string pattern, Version version)
        {
            if (pattern == "*") return true;

            var maxVersion = PatternToMaxVersion(pattern);
            return IsVersionEqualOrHigher(maxVersion, version);
        }

        private static Version PatternToMaxVersion(string pattern)
        {
            // This always yields four parts: 5.4 becomes 5, 4, *, *, giving 5.4.65535.65535, and
            // parts past the fourth are dropped.
            var maxVersionStringParts = pattern.Split('.')
                .Concat(new List<string> { "*", "*", "*" })
                .Take(4)
                .Select(c => c == "*" ? UInt16.MaxValue.ToString() : c);
            var versionBuilder = new StringBuilder();
            foreach (var versionPart in maxVersionStringParts)
            {
                versionBuilder.Append(versionPart);
                versionBuilder.Append('.');
            }
            var maxVersionString = versionBuilder.ToString().TrimEnd('.');
            if (!Version.TryParse(maxVersionString, out var maxVersion)) throw new ArgumentException($"pattern");

            return maxVersion;
        }

        /// <summary>
        /// Version reports -1 for an absent build or revision, so -1 also counts as a wildcard.
        /// </summary>
        internal static bool IsMaxSubVersion(int value) => value == UInt16.MaxValue || value == -1;

        /// <summary>
        /// Check if maxVersion is equal to result or result is higher in 'subversion' context.
        /// ex, maxVersion=5.4.*.* and result=5.4.2.1 should return true.
        /// </summary>
        private static bool IsVersionEqualOrHigher(Version maxVersion, Version result) =>
            (IsMaxSubVersion(maxVersion.Major) || maxVersion.Major == result.Major) &&
            (IsMaxSubVersion(maxVersion.Minor) || maxVersion.Minor == result.Minor) &&
            (IsMaxSubVersion(maxVersion.Build) || maxVersion.Build == result.Build) &&
            (IsMaxSubVersion(maxVersion.Revision) || maxVersion.Revision == result.Revision);
    }
}

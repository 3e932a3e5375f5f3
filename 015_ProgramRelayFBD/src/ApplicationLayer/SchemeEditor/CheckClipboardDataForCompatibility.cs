/*
 * Rejects clipboard data written by a newer version of the application. Only the major and minor
 * parts are compared, so builds and revisions never matter. Newer data raises
 * ClipboardDataVersionException naming the current major.minor, and a null version string skips
 * the check.
 */
using System;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    internal sealed class CheckClipboardDataForCompatibility
    {
        public void CheckByVersion(Version clipboardVersion, Version current)
        {
            CheckByCurrentVersion(clipboardVersion, current);
        }

        public void CheckByApplicationVersion(string? clipboardVersion)
        {
            if (clipboardVersion != null)
            {
                // A malformed version string makes Version.Parse throw before any comparison.
                Version version = Version.Parse(clipboardVersion);
                CheckByCurrentVersion(version, NativeMethods.ApplicationVersion);
            }
        }

        private static void CheckByCurrentVersion(Version clipboardVersion, Version current)
        {
            // Example: clipboard 2.3.9 against current 2.3.1 compares equal and passes, while
            // 2.4.0 against 2.3.5 is newer and throws.
            Version version = new(clipboardVersion.Major, clipboardVersion.Minor);
            Version compareTarget = new(current.Major, current.Minor);
            bool isNewerClipboardData = version.CompareTo(compareTarget) > 0;

            if (isNewerClipboardData)
            {
                throw new ClipboardDataVersionException(
                    string.Format(Resources.WrongClipboardDataVersion, current.Major, current.Minor));
            }
        }
    }

    internal class ClipboardDataVersionException : Exception
    {
        public ClipboardDataVersionException(string message) : base(message)
        {
        }
    }
}

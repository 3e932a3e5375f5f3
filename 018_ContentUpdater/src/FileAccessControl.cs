using System;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace ContentUpdater
{
    internal static class FileAccessControl
    {
        #region FullPath

        public static void GrantAccessToDirectory(string fullPath)
        {
            try
            {
                // Get a DirectoryInfo object for the specified directory.
                var dirInfo = new DirectoryInfo(fullPath);
                // Get the current directory access control and assign it to a new object.
                var dSecurity = dirInfo.GetAccessControl();
                // Add the FileSystemAccessRule to the security settings.
                dSecurity.AddAccessRule(new FileSystemAccessRule(
                    new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                    FileSystemRights.Modify,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.NoPropagateInherit,
                    AccessControlType.Allow));
                // Set the new access settings.
                dirInfo.SetAccessControl(dSecurity);
            }
            catch (UnauthorizedAccessException e)
            {
                Debug.Assert(false, e.ToString());
            }
            catch (PlatformNotSupportedException)
            {
            }
        }

        public static void GrantAccessToFile(string fullPath)
        {
            try
            {
                // Get a FileInfo object for the specified file.
                var fileInfo = new FileInfo(fullPath);
                // Get the current file access control and assign it to a new object.
                var fileSecurity = fileInfo.GetAccessControl();
                // Add the FileSystemAccessRule to the security settings.
                fileSecurity.AddAccessRule(new FileSystemAccessRule(
                    new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                    FileSystemRights.Modify,
                    AccessControlType.Allow));
                // Set the new access settings.
                fileInfo.SetAccessControl(fileSecurity);
            }
            catch (UnauthorizedAccessException e)
            {
                Debug.Assert(false, e.ToString());
            }
            catch (PlatformNotSupportedException)
            {
            }
        }

        #endregion FullPath
    }
}

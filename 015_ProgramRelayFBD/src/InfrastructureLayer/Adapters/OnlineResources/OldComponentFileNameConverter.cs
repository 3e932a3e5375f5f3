/*
 * Marks and unmarks the file names of old components with an "(old)" postfix placed before the
 * extension. Add and Remove return only the file name and drop any directory part of the input.
 */
using System;
using System.IO;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    internal class OldComponentFileNameConverter
    {
        internal const string OldComponentPostfix = "(old)";

        /// <summary>
        /// A name that is already marked comes back unchanged, so repeated calls add the postfix
        /// only once. For example, "Timer.xml" becomes "Timer (old).xml".
        /// </summary>
        public string Add(string fileName)
        {
            if (IsOldComponent(fileName))
                return fileName;

            return Path.GetFileNameWithoutExtension(fileName) + " " + OldComponentPostfix + Path.GetExtension(fileName);
        }

        public string Remove(string fileName)
        {
            // Replace removes the postfix wherever it occurs in the name, and TrimEnd removes the
            // space that Add put before it, so "Timer (old).xml" gives "Timer.xml".
            return Path.GetFileNameWithoutExtension(fileName).Replace(OldComponentPostfix, string.Empty).TrimEnd(' ') + Path.GetExtension(fileName);
        }

        public bool IsOldComponent(string fileName)
        {
            // Only the file's own name is looked at, so a directory holding the postfix marks nothing.
            return Path.GetFileName(fileName).Contains(OldComponentPostfix);
        }
    }
}

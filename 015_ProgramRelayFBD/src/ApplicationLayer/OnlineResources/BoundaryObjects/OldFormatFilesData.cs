/*
 * Pairs two read-only string lists, one for old-format macro files and one for old-format device
 * files, stored as passed without checks.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects
{
    public class OldFormatFilesData
    {
        public IReadOnlyList<string> OldMacroFiles { get; }

        public IReadOnlyList<string> OldDeviceFiles { get; }

        public OldFormatFilesData(
            IReadOnlyList<string> oldMacroFiles, 
            IReadOnlyList<string> oldDeviceFiles)
        {
            OldMacroFiles = oldMacroFiles;
            OldDeviceFiles = oldDeviceFiles;
        }
    }
}

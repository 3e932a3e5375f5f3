using System.Collections.Generic;
using System.IO;

namespace Jalmenex.General
{
    /// <summary>
    /// Source of the device descriptions, module descriptions, firmware and other resources that
    /// ship with the program.
    /// </summary>
    public interface ISourceData
    {
        IEnumerable<Stream> GetTargets();

        IEnumerable<Stream> GetModuleTargets();

        /// <summary>
        /// Firmware for the given device loader version, or null when none is found.
        /// </summary>
        Stream GetFileFirmware(ushort id);

        Stream GetResource(string resource);
    }
}

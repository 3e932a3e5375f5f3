/*
 * Supplies device description streams embedded in the assembly and firmware streams found outside
 * it. Controller and module descriptions are read as manifest resources under fixed names.
 * Firmware lookup builds a new registry-then-disk finder chain on each call. Every returned stream
 * is opened here and left for the caller to read and close.
 */
using Jalmenex.General;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Jalmenex.ExternalData
{
    [Serializable]
    public class SourceData : ISourceData
    {
        /// <summary>
        /// Opens all 13 streams eagerly into a fixed array; GetManifestResourceStream yields null
        /// for a name that is not embedded, so entries may be null.
        /// </summary>
        public IEnumerable<Stream> GetTargets()
        {
            Assembly assembly = GetType().Assembly;
            return new[]{assembly.GetManifestResourceStream($@"Jalmenex.ExternalData.macro.tag"),
                         assembly.GetManifestResourceStream($@"Jalmenex.ExternalData.PR200-220.1.tag"),
                         assembly.GetManifestResourceStream($@"Jalmenex.ExternalData.PR200-220.2.tag"),
                         assembly.GetManifestResourceStream($@"Jalmenex.ExternalData.PR200.230.3.tag"),
                         assembly.GetManifestResourceStream($@"Jalmenex.ExternalData.PR200.230.5.tag"),
                         assembly.GetManifestResourceStream($@"Jalmenex.ExternalData.PR200-24.1.tag"),
                         assembly.GetManifestResourceStream($@"Jalmenex.ExternalData.PR200-24.2.tag"),
                         assembly.GetManifestResourceStream($@"Jalmenex.ExternalData.PR100.24.2.1.tag"),
                         assembly.GetManifestResourceStream($@"Jalmenex.ExternalData.PR100-24.2.1[М02].tag"),
                         assembly.GetManifestResourceStream($@"Jalmenex.ExternalData.PR102.24.2.2.tag"),
                         assembly.GetManifestResourceStream($@"Jalmenex.ExternalData.PR200.24.3.tag"),
                         assembly.GetManifestResourceStream($@"Jalmenex.ExternalData.PR200.24.5.tag"),
                         assembly.GetManifestResourceStream($@"Jalmenex.ExternalData.SMI200.tag")};
        }

        /// <summary>
        /// The ushort id widens to int. The registry is tried first, then BaseFirmwares on disk,
        /// and null comes back when neither has it. The disk step throws InvalidOperationException
        /// if its version folder holds more than one .fw file.
        /// </summary>
        public Stream GetFileFirmware(ushort id)
        {
            return new FirmwareFinderFromRegistry(new FirmwareFinderFromDisk()).GetFileFirmware(id);
        }

        /// <summary>
        /// Unlike GetTargets, this is an iterator: each resource is opened lazily as the caller
        /// enumerates, and enumerating again opens fresh streams.
        /// </summary>
        public IEnumerable<Stream> GetModuleTargets()
        {
            var assembly = GetType().Assembly;
            yield return assembly.GetManifestResourceStream("Jalmenex.ExternalData.Modules.M220D16.tag");
            yield return assembly.GetManifestResourceStream("Jalmenex.ExternalData.Modules.M24D16.tag");
            yield return assembly.GetManifestResourceStream("Jalmenex.ExternalData.Modules.PRM-220.2.tag");
            yield return assembly.GetManifestResourceStream("Jalmenex.ExternalData.Modules.PRM-24.2.tag");
            yield return assembly.GetManifestResourceStream("Jalmenex.ExternalData.Modules.PRM-220.3.tag");
            yield return assembly.GetManifestResourceStream("Jalmenex.ExternalData.Modules.PRM-24.3.tag");
            yield return assembly.GetManifestResourceStream("Jalmenex.ExternalData.Modules.PRM-24.4.tag");
            yield return assembly.GetManifestResourceStream("Jalmenex.ExternalData.Modules.PRM-220.4.tag");
            yield return assembly.GetManifestResourceStream("Jalmenex.ExternalData.Modules.PRM-24.5.tag");
            yield return assembly.GetManifestResourceStream("Jalmenex.ExternalData.Modules.PRM-220.5.tag");
            yield return assembly.GetManifestResourceStream("Jalmenex.ExternalData.Modules.PRM-24.6.tag");
            yield return assembly.GetManifestResourceStream("Jalmenex.ExternalData.Modules.PRM-220.6.tag");
        }

        /// <summary>
        /// The argument must be the full manifest resource name, in the same form as the names
        /// above; an unknown name returns null rather than throwing.
        /// </summary>
        public Stream GetResource(string resource)
        {
            return GetType().Assembly.GetManifestResourceStream(resource);
        }
    }
}

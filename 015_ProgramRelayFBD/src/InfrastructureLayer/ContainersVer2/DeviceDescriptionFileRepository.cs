/*
 * Lazily loads device descriptions from zip packages for the current UI language anywhere under a
 * folder, and yields each description with its package path. Each package's ".tag" entry is
 * parsed, and packages without one are skipped. When a ContainersVer2 description names a separate
 * input/output file, those descriptions are read from that entry and appended. This is allowed
 * only if the description declares none of its own. A missing folder yields nothing, while other
 * problems throw during enumeration.
 */
namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using Jalmenex.ExternalInterfaces;
    using Jalmenex.ProgrammableRelay;
    using Jalmenex.ProgrammableRelay.ContainersVer2;
    using Jalmenex.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;
    using Jalmenex.ProgrammableRelay.Exceptions;

    /// <summary>
    /// A repository storing all .tag devices files      
    /// </summary>
    public sealed class DeviceDescriptionFileRepository
    {
        /// <summary>
        /// As an iterator, this does nothing until it is enumerated, so every exception appears
        /// while the caller iterates.
        /// </summary>
        public IEnumerable<(DeviceDescription, string)> LoadFromPath(string path)
        {
            string[] zipPackages;
            try
            {
                string currentLanguage = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                // The search is recursive. For example, a UI culture of "en" matches files ending
                // in ".en.zip" in all subfolders.
                zipPackages = Directory.GetFiles(path, "*." + currentLanguage + ".zip", SearchOption.AllDirectories);

            }
            catch (DirectoryNotFoundException)
            {
                // A missing directory ends the sequence empty instead of throwing.
                yield break;
            }

            foreach (string zipPackage in zipPackages)
            {
                var compressedBytes = Zipper.ExtractEntry(".tag", zipPackage);
                if (compressedBytes == null)
                {
                    continue;
                }

                using (MemoryStream memory = new MemoryStream(compressedBytes))
                {
                    DeviceDescription description = DeviceDescription.LoadDescription(memory)
                        ?? throw new System.InvalidOperationException();

                    // Any description whose family is not a ContainersVer2 system stops the whole
                    // enumeration with an exception.
                    if (!(description.DeviceFamily is ContainersVer2System containersVer2System))
                    {
                        throw new System.InvalidOperationException();
                    }

                    if (!string.IsNullOrEmpty(containersVer2System.InputOutputDescriptionFileName))
                    {
                        // Input/output descriptions may come either from the description itself or
                        // from the named entry, but not from both.
                        if (description.InputDescriptions.Count > 0 ||
                            description.OutputDescriptions.Count > 0)
                        {
                            throw new DeviceDescriptionException(string.Format(Properties.Resources.InOutDescriptionCanNotBeDefined, zipPackage));
                        }

                        var compressedBytesOfInOutDescription = Zipper.ExtractEntry(
                                containersVer2System.InputOutputDescriptionFileName,
                                zipPackage);
                        if (compressedBytesOfInOutDescription == null)
                        {
                            // A named input/output entry that is absent from the package throws.
                            throw new DeviceDescriptionException();
                        }

                        using (MemoryStream inOutDescriptionMemory = new MemoryStream(compressedBytesOfInOutDescription))
                        {
                            var containerInOutDescription = ContainerInputOutputDescriptions.LoadDescriptions(inOutDescriptionMemory);
                            description.InputDescriptions.AddRange(containerInOutDescription.InputDescriptions);
                            description.OutputDescriptions.AddRange(containerInOutDescription.OutputDescriptions);
                        }
                    }

                    // The yield happens inside the using block, so the memory stream is disposed
                    // only when the caller moves on or stops enumerating.
                    yield return (description, zipPackage);
                }
            }
        }
    }
}

/*
 * Finds localized device description archives under a folder and yields each parsed description
 * together with its archive path. Archives are matched by the current UI language. Each archive's
 * single .tag entry is parsed into a DeviceDescription. When the device family names a separate
 * input/output description file, that entry is read from the same archive and its inputs and
 * outputs are appended. Work is lazy: nothing is read until the caller enumerates, and each
 * archive stays open until the caller moves past its result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;
using Jalmenex.ProgrammableRelay.Exceptions;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    public sealed partial class DeviceDescriptionRepository
    {
        /// <summary>
        /// Any exception thrown while reading an archive ends the whole enumeration, so later
        /// archives are not read; an archive with no .tag entry is skipped without error.
        /// </summary>
        public IEnumerable<(DeviceDescription DD, string path)> LoadFromPath(string path)
        {
            string[] files;
            try
            {
                // For an English UI culture the pattern becomes "*.en.zip", searched in all
                // subdirectories.
                var ci = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                files = Directory.GetFiles(path, "*." + ci + ".zip", SearchOption.AllDirectories);
            }
            catch (DirectoryNotFoundException)
            {
                // A missing folder yields an empty sequence instead of an error; because this is
                // an iterator, the search itself runs only on the first MoveNext.
                yield break;
            }

            foreach (var fileName in files)
            {
                using (var zip = new ZipFile(fileName))
                using (var tagStream = new MemoryStream())
                using (var ioDescriptionsStream = new MemoryStream())
                {
                    // SingleOrDefault throws if more than one entry name ends with .tag.
                    var tagEntry = zip.Entries.SingleOrDefault(item => item.FileName.EndsWith(".tag"));
                    if (tagEntry != null)
                    {
                        tagEntry.Extract(tagStream);
                        tagStream.Position = 0;
                        var dd = (DeviceDescription.LoadDescription(tagStream) ?? throw new InvalidOperationException());
                        var deviceFamily = dd.DeviceFamily as ContainersVer2System;
                        if (deviceFamily == null)
                        {
                            throw new InvalidOperationException();
                        }

                        if (!String.IsNullOrEmpty(deviceFamily.InputOutputDescriptionFileName))
                        {
                            // Inputs and outputs may come from the tag or from the separate file,
                            // not both; the exception message names the archive.
                            if (dd.InputDescriptions.Count > 0 || dd.OutputDescriptions.Count > 0)
                            {
                                throw new DeviceDescriptionException(
                                    string.Format(Properties.Resources.InOutDescriptionCanNotBeDefined, fileName));
                            }

                            // Both names are resolved against the same current directory, so
                            // entries match by normalized relative path, ignoring case.
                            string fullInputOutputDescriptionsPath = Path.GetFullPath(deviceFamily.InputOutputDescriptionFileName);
                            var inputOutputDescriptionEntry = zip.Entries.SingleOrDefault(item => string.Equals(Path.GetFullPath(item.FileName), fullInputOutputDescriptionsPath, StringComparison.OrdinalIgnoreCase));
                            if (inputOutputDescriptionEntry == null)
                            {
                                throw new DeviceDescriptionException();
                            }

                            inputOutputDescriptionEntry.Extract(ioDescriptionsStream);
                            ioDescriptionsStream.Position = 0;
                            var ioDD1Schema = ContainerInputOutputDescriptions.LoadDescriptions(ioDescriptionsStream);
                            dd.InputDescriptions.AddRange(ioDD1Schema.InputDescriptions);
                            dd.OutputDescriptions.AddRange(ioDD1Schema.OutputDescriptions);
                        }

                        yield return (dd, fileName);
                    }
                }
            }
        }
    }
}

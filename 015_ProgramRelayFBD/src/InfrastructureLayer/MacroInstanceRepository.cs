/*
 * Loads macros from saved templates, where a template is either a zip archive or a plain stream of
 * persisted sections. The owner macro comes from the single section named Macro and is always
 * yielded first. Child macros come from sections named Macroes, with duplicates by unique id
 * removed. A section holds either a Macro object or a zipped stream whose .tpl entry is
 * deserialized and whose .mtd entry supplies the macro metadata.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Nevron.Diagram.Extensions;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer
{
    public sealed class MacroInstanceRepository : IMacroInstanceRepository
    {
        /// <summary>
        /// Single throws unless exactly one Macro section exists; child sections are ignored.
        /// </summary>
        public Macro LoadOwnerMacroFromTemplate(Stream template) =>
            LoadMacrosFromSections(SectionLoader.GetSections(template), "Macro").Single();

        public IEnumerable<Macro> LoadOwnerMacroWithChildren(Stream stream)
        {
            if (Zipper.IsZipped(stream))
            {
                foreach (Macro macro in GetMacroesFromArchive(stream))
                {
                    yield return macro;
                }
            }
            else
            {
                // The sections are listed once so the owner and child queries both reuse them
                // without reading the stream again.
                ICollection<NPersistentSection> sections = SectionLoader.GetSections(stream).ToList();
                yield return LoadMacrosFromSections(sections, "Macro").Single();

                foreach (Macro macro in LoadMacrosFromSections(sections, "Macroes").Distinct(Helper.UniqueIdComparer.Instance))
                {
                    yield return macro;
                }
            }
        }

        /// <summary>
        /// Names match case-insensitively, and sections are converted lazily, one per enumeration
        /// step.
        /// </summary>
        private static IEnumerable<Macro> LoadMacrosFromSections(IEnumerable<NPersistentSection> sections, string sectionName) =>
            sections.Where(item => String.Equals(item.Name, sectionName, StringComparison.InvariantCultureIgnoreCase))
                .Select(section => LoadFromSection(section.Object));

        private static IEnumerable<Macro> GetMacroesFromArchive(Stream archiveStream)
        {
            MacroMetaData metaData = GetMetaData(archiveStream);
            // The yields sit inside the using block so the decompressed buffer stays alive while
            // the children are loaded lazily.
            using (var decompressedStream = new MemoryStream())
            {
                Zipper.Decompress(archiveStream, decompressedStream, ".tpl");
                var sections = SectionLoader.GetSections(decompressedStream).ToList();
                Macro owner = LoadMacrosFromSections(sections, "Macro").Single();
                owner.MetaData = metaData;
                yield return owner;

                // Distinct keeps the first macro for each unique id.
                foreach (Macro macro in LoadMacrosFromSections(sections, "Macroes").Distinct(Helper.UniqueIdComparer.Instance))
                {
                    yield return macro;
                }
            }
        }

        private static Macro LoadFromSection(object obj)
        {
            var manager = new PersistencyManager();
            // Any section object other than a stream is cast directly, so a non-Macro object
            // throws InvalidCastException.
            if (!(obj is Stream))
                return (Macro)obj;
            var stream = (Stream)obj;
            if (!Zipper.IsZipped(stream))
            {
                throw new SerializationException();
            }
            using (var buffer = new MemoryStream())
            {
                Zipper.Decompress(stream, buffer, ".tpl");

                var macro = (Macro)manager.Serializer.LoadFromStream(typeof(Macro), buffer);
                macro.MetaData = GetMetaData(stream);
                return macro;
            }
        }

        private static MacroMetaData GetMetaData(Stream template)
        {
            using (var buffer = new MemoryStream())
            {
                Zipper.Decompress(template, buffer, ".mtd");
                // If the metadata is of another type, the as-cast gives null.
                return ComponentMetaDataBase.LoadFromStream(buffer) as MacroMetaData;
            }
        }
    }
}

/*
 * Loads a macro and the macros it contains from a stream that is either a zip archive or a plain
 * section document. The archive holds a ".tpl" document and a ".mtd" metadata entry. In both
 * formats, the "Macro" section must yield exactly one owner macro, which comes first. It is
 * followed by the macros of the "Macroes" section, with duplicates removed by unique id. Only the
 * archive path attaches metadata to the owner. The sequence is produced lazily, so the stream is
 * read during enumeration and must stay open until then.
 */
using Nevron.Diagram;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Macroes;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Serialization;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.InfrastructureLayer
{
    public sealed class MacroInstanceFileRepository : IMacroInstanceFileRepository
    {
        public IEnumerable<Macro> LoadOwnerMacroWithChildren(Stream stream)
        {
            if (Zipper.IsZipped(stream))
            {
                foreach (var macro in GetMacroesFromArchive(stream))
                {
                    yield return macro;
                }
            }
            else
            {
                var sections = SectionLoader.GetSections(stream).ToList();
                // Single throws when the "Macro" section yields no macro or more than one.
                yield return MacroSection.LoadMacrosFromSections(sections, "Macro")
                    .Single();
                foreach (Macro macro in MacroSection.LoadMacrosFromSections(sections, "Macroes")
                             .Distinct(UniqueIdComparer.Instance))
                {
                    yield return macro;
                }
            }
        }

        static IEnumerable<Macro> GetMacroesFromArchive(Stream archiveStream)
        {
            // Metadata is read before the document, and both entries are pulled from the same
            // archive stream by their extension.
            var metaData = GetMetaData(archiveStream);
            using var documentStream = new MemoryStream();
            Zipper.Decompress(archiveStream, documentStream, ".tpl");
            var sections = SectionLoader.GetSections(documentStream).ToList();
            var ownerMacro = MacroSection.LoadMacrosFromSections(sections, "Macro")
                .Single();
            ownerMacro.MetaData = metaData;
            yield return ownerMacro;
            foreach (Macro macro in MacroSection.LoadMacrosFromSections(sections, "Macroes")
                         .Distinct(UniqueIdComparer.Instance))
            {
                yield return macro;
            }
        }

        static MacroMetaData GetMetaData(Stream template)
        {
            using var mtd = new MemoryStream();
            Zipper.Decompress(template, mtd, ".mtd");
            // The "as" cast gives null when the loaded metadata is not MacroMetaData, and the
            // owner macro then gets null MetaData.
            return ComponentMetaDataBase.LoadFromStream(mtd) as MacroMetaData;
        }
    }
}

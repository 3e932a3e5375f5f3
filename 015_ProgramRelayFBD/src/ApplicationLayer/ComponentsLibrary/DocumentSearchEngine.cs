/*
 * Finds the documents that use a given macro, checking the project document and then each macro
 * document for an ElementMacro with that id on its active layer.
 */
#nullable disable

namespace ProgramRelayFBD.ApplicationLayer.ComponentsLibrary;

using System;
using System.Collections.Generic;
using System.Linq;
using Macroes;
using Nevron.Diagram;

public sealed class DocumentSearchEngine
{
    public IEnumerable<NDrawingDocument> FindMacroUsages(Guid macroId, NDrawingDocument projectDocument,
        IEnumerable<Macro> searchMacros)
    {
        // The query is deferred, so documents are scanned only when the result is enumerated.
        return new NDrawingDocument[] { projectDocument }
            .Concat(searchMacros)
            .Where((NDrawingDocument item) => ContainsMacro(macroId, item));
    }

    private static bool ContainsMacro(Guid macroId, NDrawingDocument document)
    {
        return document.ActiveLayer.Nodes.OfType<ElementMacro>().Any((ElementMacro el) => el.UniqueIdMacro.Equals(macroId));
    }
}

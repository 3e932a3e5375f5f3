/*
 * Collects the clipboard contents for an import: macros plus serialized functions and function
 * blocks, each item imported separately.
 */
using System.Collections.Generic;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.Importing
{
    public sealed class ImportFromClipboardRequest
    {
        public ImportFromClipboardRequest(
            IReadOnlyCollection<Macro> macros,
            IReadOnlyCollection<ImportingStComponentData> functionsData,
            IReadOnlyCollection<ImportingStComponentData> functionBlockData)
        {
            // The collections are stored as given, with no copy or null check.
            FunctionsData = functionsData;
            FunctionBlockData = functionBlockData;
            Macros = macros;
        }

        public IReadOnlyCollection<ImportingStComponentData> FunctionsData { get; }
        public IReadOnlyCollection<ImportingStComponentData> FunctionBlockData { get; }
        public IReadOnlyCollection<Macro> Macros { get; }
    }
}

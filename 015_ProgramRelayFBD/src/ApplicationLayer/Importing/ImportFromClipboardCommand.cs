/*
 * Carries what a clipboard import needs: macros and one optional serialized function or function
 * block.
 */
using System.Collections.Generic;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.Importing
{
    public sealed class ImportFromClipboardCommand
    {
        public ImportFromClipboardCommand(
            IReadOnlyCollection<Macro> macros = default, 
            ImportingStComponentData functionsData = default,
            ImportingStComponentData functionBlockData = default)
        {
            // A null macro collection becomes an empty list, so processors can enumerate Macros
            // without a null check. Both data properties stay null when omitted.
            Macros = macros ?? new List<Macro>();
            FunctionBlockData = functionBlockData;
            FunctionData = functionsData;
        }

        public ImportingStComponentData FunctionData { get; }
        public ImportingStComponentData FunctionBlockData { get; }
        public IReadOnlyCollection<Macro> Macros { get; }
    }
}

/*
 * Holds a macro and the file name to export it to; the macro must not be null, while the file name
 * is stored unchecked.
 */
using ProgramRelayFBD.Macroes;
using System;

namespace ProgramRelayFBD.ApplicationLayer.Macros
{
    public class ExportMacroCommand
    {
        public Macro Macro { get; }
        public string FileName { get; }

        public ExportMacroCommand(Macro macro, string fileName)
        {
            Macro = macro ?? throw new ArgumentNullException(nameof(macro));
            FileName = fileName;
        }
    }
}

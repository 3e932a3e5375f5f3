/*
 * Interface for asynchronously importing macros into a project, either from a collection of macros
 * or from an open file stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces
{
    public interface IImportMacroToProjectService
    {
        Task ImportMacroFromClipboard(IEnumerable<Macro> macros);
        Task ImportMacroFromFile(FileStream macroTemplate);
    }
}

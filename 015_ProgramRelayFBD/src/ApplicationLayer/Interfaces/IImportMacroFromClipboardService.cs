/*
 * Declares an asynchronous operation that imports a sequence of Macro objects taken from the
 * clipboard.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces
{
    public interface IImportMacroFromClipboardService
    {
        Task ImportMacroFromClipboard(IEnumerable<Macro> macros);
    }
}

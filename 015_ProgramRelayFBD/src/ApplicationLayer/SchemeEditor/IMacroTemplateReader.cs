/*
 * Declares one asynchronous read of Macro items from a Stream that the caller supplies.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public interface IMacroTemplateReader
    {
        Task<IEnumerable<Macro>> ReadFromAsync(Stream stream);
    }
}

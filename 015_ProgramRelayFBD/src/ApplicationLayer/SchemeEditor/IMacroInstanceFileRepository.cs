/*
 * Reads from a stream a sequence of macros, described as an owner macro with its children.
 */
namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    using System.Collections.Generic;
    using System.IO;
    using ProgramRelayFBD.Macroes;

    public interface IMacroInstanceFileRepository
    {
        IEnumerable<Macro> LoadOwnerMacroWithChildren(Stream stream);
    }
}

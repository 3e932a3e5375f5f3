/*
 * Converts a named file asynchronously and yields a string.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Macros;

public interface IRunMacroConverterService
{
    Task<string> Convert(string fileName);
}

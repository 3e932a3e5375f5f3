/*
 * Creates a macro from the current selection asynchronously.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

public interface ICreateMacro
{
    Task CreateMacroFromSelection();
}

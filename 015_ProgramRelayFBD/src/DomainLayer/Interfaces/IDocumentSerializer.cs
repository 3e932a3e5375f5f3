/*
 * Saves a macro asynchronously; await the returned Task to know when saving has finished.
 */
using System.Threading.Tasks;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    public interface IDocumentSerializer
    {
        Task SaveMacroAsync(Macro macro);
    }
}

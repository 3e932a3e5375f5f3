/*
 * Declares an interface with no members, so implementers provide nothing.
 */
namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    public interface IMacroesLoader
    {
    }
}

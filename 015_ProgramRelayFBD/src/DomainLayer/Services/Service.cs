/*
 * Declares an internal sealed class that has no members.
 */
namespace ProgramRelayFBD.DomainLayer.Services
{
    internal sealed class Service
    {
    }
}

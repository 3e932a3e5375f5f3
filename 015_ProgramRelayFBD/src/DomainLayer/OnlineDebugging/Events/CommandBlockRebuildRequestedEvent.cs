/*
 * Domain event with no payload: its type alone is the signal.
 */
namespace ProgramRelayFBD.DomainLayer.OnlineDebugging.Events
{
    public sealed class CommandBlockRebuildRequestedEvent : DomainTemplates.DomainEvent
    {
    }
}

using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.OnlineResources.Events
{
    /// <summary>
    /// Raised when a component of the online base has been loaded.
    /// </summary>
    public sealed class OnlineComponentLoadedEvent : DomainEvent
    {
    }
}

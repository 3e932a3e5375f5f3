/*
 * Domain event with no data; its internal constructor means only this assembly can create it.
 */
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    public sealed class AllowedRequestCountWasExceededEvent : DomainEvent
    {
        internal AllowedRequestCountWasExceededEvent()
        {
        }
    }
}

/*
 * Domain event with no payload; its internal constructor lets only this assembly create it.
 */
using DomainTemplates;

namespace MasterModbus.Domain.Events
{
    public sealed class TrySetVariablePreviousValidValueEvent : DomainEvent
    {
        internal TrySetVariablePreviousValidValueEvent() { }
    }
}

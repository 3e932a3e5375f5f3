/*
 * Data-free event; its arrival alone is the signal.
 */
using CommandProcessor;

namespace STContext.Messages.Events
{
    public class UnitUsageChangedEvent : Event
    {
        public UnitUsageChangedEvent() { }
    }
}

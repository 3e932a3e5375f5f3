using System;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    /// <summary>
    /// Snapshot of a real-time clock block: the moments it switches on and off, each with the date
    /// parts that take part in the comparison.
    /// </summary>
    public sealed class ElementClockSnapshot
    {
        public ElementBlockSnapshot ElementBlockSnapshot { get; }
        public DateTime TimeOn { get; }
        public DateTime TimeOff { get; }
        public ValuePropertyClock.UseMask TimeOnMask { get; }
        public ValuePropertyClock.UseMask TimeOffMask { get; }

        public ElementClockSnapshot(ElementBlockSnapshot elementBlockSnapshot, DateTime timeOn, DateTime timeOff,
            ValuePropertyClock.UseMask timeOnMask, ValuePropertyClock.UseMask timeOffMask)
        {
            ElementBlockSnapshot = elementBlockSnapshot;
            TimeOn = timeOn;
            TimeOff = timeOff;
            TimeOnMask = timeOnMask;
            TimeOffMask = timeOffMask;
        }
    }
}

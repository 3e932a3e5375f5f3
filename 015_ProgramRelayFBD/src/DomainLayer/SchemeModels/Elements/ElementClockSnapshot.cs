using System;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    /// <summary>
    /// Real-time clock snapshot: the switch-on and switch-off moments, each with the mask of the
    /// date fields it compares.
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

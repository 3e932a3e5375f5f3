namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    /// <summary>
    /// Snapshot of a weekly clock block: the clock part and the days of the week it works on.
    /// </summary>
    public sealed class ElementClockWeekSnapshot
    {
        public ElementClockSnapshot ElementClockSnapshot { get; }
        public ElementClockWeek.Week Week { get; }

        public ElementClockWeekSnapshot(ElementClockSnapshot elementClockSnapshot, ElementClockWeek.Week week)
        {
            ElementClockSnapshot = elementClockSnapshot;
            Week = week;
        }
    }
}

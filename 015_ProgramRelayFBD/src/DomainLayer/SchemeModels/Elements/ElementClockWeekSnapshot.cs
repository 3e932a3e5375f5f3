namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    /// <summary>
    /// Weekly clock snapshot: the clock settings and the days of the week as the integer value of
    /// ElementClockWeek.Week.
    /// </summary>
    public sealed class ElementClockWeekSnapshot
    {
        public ElementClockSnapshot ElementClockSnapshot { get; }
        public int Week { get; }

        public ElementClockWeekSnapshot(ElementClockSnapshot elementClockSnapshot, int week)
        {
            ElementClockSnapshot = elementClockSnapshot;
            Week = week;
        }
    }
}

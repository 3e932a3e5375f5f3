/*
 * Represents an intermediate result due at an absolute calendar date. The date is read against the
 * date provider's clock and mapped onto the millisecond time source, so it can be queued with
 * interval results.
 */
namespace ProgramRelayFBD.ApplicationLayer.Simulation;

internal sealed class IntermediateResultDate(DateTime date, IDateTimeProvider dateTimeProvider, ITimeSource timeSource) : IntermediateResultBase
{
    private readonly DateTime _date = date;
    private readonly IDateTimeProvider _dateTimeProvider = dateTimeProvider;
    private readonly ITimeSource _timeSource = timeSource;

    internal override TimeSpan GetOperationTime()
    {
        // Remaining wall time plus the current simulation time. For example, a date 5 s ahead at
        // 2000 ms gives 7 s.
        return _date - _dateTimeProvider.GetCurrentDateTime() + TimeSpan.FromMilliseconds(_timeSource.GetCurrentTimeInMs());
    }

    internal override bool ExistIntermediateResults(uint timeStep, out uint time)
    {
        time = 0;

        var currentDateTime = TimeSpan.FromTicks(_dateTimeProvider.GetCurrentDateTime().Ticks);
        var endStep = currentDateTime + TimeSpan.FromMilliseconds(timeStep);
        var dateTime = TimeSpan.FromTicks(_date.Ticks);

        if (endStep < dateTime)
        {
            return false;
        }

        // Rounds to the nearest millisecond and clamps an already passed date to 0. For example,
        // 300.4 ms gives 300.
        time = (uint) Math.Max(0.0, (dateTime - currentDateTime).TotalMilliseconds + 0.5);
        return true;
    }

    public override string ToString()
    {
        return _date.ToString(System.Globalization.CultureInfo.CurrentCulture);
    }
}

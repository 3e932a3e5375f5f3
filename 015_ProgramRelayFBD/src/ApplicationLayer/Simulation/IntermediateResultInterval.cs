/*
 * Represents an intermediate result due a fixed number of milliseconds after a recorded
 * time-source stamp, at stamp plus interval.
 */
namespace ProgramRelayFBD.ApplicationLayer.Simulation;

internal sealed class IntermediateResultInterval : IntermediateResultBase
{
    private readonly uint _timeInterval;
    private readonly uint _timeStamp;
    private readonly ITimeSource _sourceTime;

    public IntermediateResultInterval(uint timeInterval, uint timeStamp, bool isControlPoint, ITimeSource sourceTime)
    {
        _timeInterval = timeInterval;
        _timeStamp = timeStamp;
        _sourceTime = sourceTime;
        IsControlPoint = isControlPoint;
    }

    internal override bool ExistIntermediateResults(uint timeStep, out uint time)
    {
        time = 0;
        var currentTime = _sourceTime.GetCurrentTimeInMs();

        // The result is due when the end of this step reaches stamp plus interval. For example,
        // stamp 1000, interval 500, now 1200 and step 400 give 600, which is at least 500.
        if (currentTime + timeStep - _timeStamp < _timeInterval)
        {
            return false;
        }

        // This is the offset into the step at which the result falls due, 300 ms in that example.
        time = _timeStamp + _timeInterval - currentTime;
        return true;
    }

    internal override TimeSpan GetOperationTime()
    {
        return TimeSpan.FromMilliseconds((double) _timeStamp + _timeInterval);
    }

    public override string ToString()
    {
        var resultTimeStep = _timeStamp + _timeInterval;
        return $"{_timeInterval} / {resultTimeStep}";
    }
}

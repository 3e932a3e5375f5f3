/*
 * Keeps a sorted queue of pending date and interval results and splits a simulation step into the
 * offsets at which they fall due. A result equal under CompareTo to a queued one is merged into
 * it, and the control-point flag is kept if either has it. Step walks the queue from
 * _zeroPosition, yielding an offset for each due result and removing it. It stops at the first
 * result not yet due or right after a control point. ReorderResults re-sorts the queue and resets
 * _zeroPosition, so the next Step first skips results whose operation time is negative.
 */
using ProgramRelayFBD.ApplicationLayer.Simulation;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

public sealed class IntermediateSimulatorTool
{
    private readonly List<IntermediateResultBase> _results;
    private readonly ITimeSource _sourceTime;
    private readonly IDateTimeProvider _dateTimeProvider;
    /// <summary>
    /// -1 means the next Step must first skip past results before stepping.
    /// </summary>
    private int _zeroPosition = -1;

    internal IntermediateSimulatorTool(ITimeSource sourceTime, IDateTimeProvider dateTimeProvider)
    {
        _sourceTime = sourceTime ?? throw new ArgumentNullException(nameof(sourceTime));
        _dateTimeProvider = dateTimeProvider;
        _results = new List<IntermediateResultBase>();
    }

    public void AddResult(DateTime date)
    {
        AddResult(new IntermediateResultDate(date, _dateTimeProvider, _sourceTime));
    }

    public void AddResult(uint timeInterval, bool isControlPoint = false)
    {
        var newResult = new IntermediateResultInterval(timeInterval, _sourceTime.GetCurrentTimeInMs(), isControlPoint, _sourceTime);
        AddResult(newResult);
    }
    
    public void AddResult(uint timeInterval, uint currentTime, bool isControlPoint = false)
    {
        AddResult(new IntermediateResultInterval(timeInterval, currentTime, isControlPoint, _sourceTime));
    }

    private void AddResult(IntermediateResultBase result)
    {
        var existingResult = _results.Find(item => item.CompareTo(result) == 0);

        if (existingResult != null)
        {
            if (result.IsControlPoint)
            {
                existingResult.IsControlPoint = true;
            }

            return;
        }

        _results.Add(result);
        _results.Sort();
    }

    public void ReorderResults()
    {
        _results.Sort();
        _zeroPosition = -1;
    }

    public IEnumerable<uint> Step(uint timeInterval)
    {
        var updated = _zeroPosition < 0;

        if (updated)
        {
            _zeroPosition = 0;
        }

        while (_results.Count > _zeroPosition)
        {
            var result = _results[_zeroPosition];

            if (updated && result.GetOperationTime() < TimeSpan.Zero)
            {
                _zeroPosition++;
                continue;
            }

            if (!result.ExistIntermediateResults(timeInterval, out var stepTimeInterval))
            {
                yield break;
            }

            yield return stepTimeInterval;

            // This runs only when the caller asks for the next value, so a caller that stops after
            // a yield leaves that result queued.
            _results.Remove(result);

            if (result.IsControlPoint)
            {
                yield break;
            }
        }
    }
}

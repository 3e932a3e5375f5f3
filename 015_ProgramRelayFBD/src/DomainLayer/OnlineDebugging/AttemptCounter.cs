/*
 * Counts attempts up to a limit; a failed increment leaves the count unchanged, and Reset starts
 * counting over.
 */
namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

public sealed class AttemptCounter
{
    private readonly int _maxAttemptCount;
    private int _attemptCount;

    public AttemptCounter(int maxAttemptCount)
    {
        _maxAttemptCount = maxAttemptCount;
    }

    public bool TryIncrement()
    {
        var attemptCountSum = _attemptCount + 1;

        // With a limit of 3, only two increments succeed; a limit of 1 or less never allows one.
        if (attemptCountSum >= _maxAttemptCount)
        {
            return false;
        }

        _attemptCount = attemptCountSum;

        return true;
    }

    public void Reset()
    {
        _attemptCount = 0;
    }

    public override string ToString()
    {
        return $"[Current={_attemptCount}]";
    }
}

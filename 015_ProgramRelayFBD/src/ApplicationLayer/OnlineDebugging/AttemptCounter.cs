/*
 * Bounded retry counter. TryIncrement reports whether another attempt is allowed below the maximum
 * and leaves the count unchanged once the limit is reached. Reset starts over.
 */
namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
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
            var attempCount = _attemptCount + 1;
            // With a maximum of 5, a count of 4 passes, and the next call sees 5 and returns
            // false.
            if (attempCount >= _maxAttemptCount)
                return false;

            _attemptCount = attempCount;
            return true;
        }

        public void Reset() => _attemptCount = 0;

        public override string ToString()
        {
            return $"[Current={_attemptCount}]";
        }
    }
}

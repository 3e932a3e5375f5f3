/*
 * A pending result due at an absolute date, measured against the time source's date and time.
 */
using System;

namespace ProgramRelayFBD
{
    internal sealed class IntermediateResultDate : IntermediateResultBase
    {
        DateTime date;

        public IntermediateResultDate(DateTime date, ITimeSource sourceTime)
            : base(sourceTime)
        {
            this.date = date;
        }

        internal override TimeSpan GetOperationTime()
        {
            // The gap between the dates plus the source's current milliseconds. For example, a
            // date 10 s after the source date with a source time of 2000 gives 12 s.
            return (date - sourceTime.GetDate()) + TimeSpan.FromMilliseconds(sourceTime.GetTime());
        }

        internal override bool ExistIntermediateResults(uint timeStep, out uint time)
        {
            time = 0u;
            TimeSpan timeSourceDate = TimeSpan.FromTicks(sourceTime.GetDate().Ticks);
            TimeSpan timeStepTo = timeSourceDate + TimeSpan.FromMilliseconds(timeStep);
            TimeSpan timeResultDate = TimeSpan.FromTicks(date.Ticks);

            // A date beyond the end of this step is not yet due.
            if (timeStepTo < timeResultDate)
            {
                return false;
            }

            // Rounds to the nearest millisecond, e.g. 1499.6 ms becomes 1500; a date before the
            // source date gives an offset of zero.
            time = (uint)Math.Max(0.0, (timeResultDate - timeSourceDate).TotalMilliseconds +  0.5);
            return true;
        }

        public override string ToString() => date.ToString();
    }
}

using System;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Date and time of a device clock with the time zone it runs in.
    /// </summary>
    public sealed class RealDateTime
    {
        public RealDateTime(DateTime date, TimeZoneInfo timeZone)
        {
            Date = date;
            TimeZone = timeZone ?? throw new ArgumentNullException(nameof(timeZone));
        }

        /// <summary>
        /// Wall-clock time in TimeZone.
        /// </summary>
        public DateTime Date { get; }

        public TimeZoneInfo TimeZone { get; }
    }
}

using System;
using System.Globalization;
using StParser.Properties;

namespace StParser.Parsers
{
    /// <summary>
    /// Converts points in time to the device's form: whole seconds since 1.1.2000-00:00:00, held in
    /// 32 bits, so the last one is in 2136.
    /// </summary>
    public class UnixDateTimeSince2000Converter
    {
        private static readonly DateTime _epoch = new(2000, 1, 1, 0, 0, 0);

        public static UnixDateTimeSince2000Converter Instance { get; } = new();

        /// <summary>
        /// Fractions of a second are dropped.
        /// </summary>
        public uint ConvertFrom(DateTime dateTime)
        {
            var seconds = Math.Floor((dateTime - _epoch).TotalSeconds);
            if (seconds < 0 || seconds > uint.MaxValue)
            {
                throw new DateTimeOutOfRangeException(Resources.ProgramError_DateTimeOutOfRange);
            }

            return (uint)seconds;
        }

        /// <summary>
        /// Takes the digits of a DT# literal. A date or time that does not exist, such as month 13
        /// or hour 24, is out of range.
        /// </summary>
        public uint ConvertFrom(string year, string month, string day, string hour, string minute, string second)
        {
            DateTime dateTime;
            try
            {
                dateTime = new DateTime(Parse(year), Parse(month), Parse(day), Parse(hour), Parse(minute), Parse(second));
            }
            catch (ArgumentOutOfRangeException)
            {
                throw new DateTimeOutOfRangeException(Resources.ProgramError_DateTimeOutOfRange);
            }

            return ConvertFrom(dateTime);

            static int Parse(string digits) => int.Parse(digits, NumberStyles.None, CultureInfo.InvariantCulture);
        }
    }
}

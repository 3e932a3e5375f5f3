/*
 * Holds a set of weekday flags and shows them as abbreviated day names in the current culture,
 * Monday first, separated by semicolons.
 */
using Jalmenex.ProgrammableRelay;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ProgramRelayFBD {
	[Serializable]
	public class ValuePropertyWeek : ValueProperty {
		public ValuePropertyWeek() { }
		public ValuePropertyWeek(object value) : base(value) { }

		public override string ToString() {
			ElementClockWeek.Week week = (ElementClockWeek.Week)this.Value;
			StringBuilder stringBuilder = new StringBuilder();
			
			if ((week & ElementClockWeek.Week.Monday) != 0)
				stringBuilder.Append(new DateTime(2010, 8, 2).ToString("ddd", CultureInfo.CurrentCulture) + "; ");

			if ((week & ElementClockWeek.Week.Tuesday) != 0)
				stringBuilder.Append(new DateTime(2010, 8, 3).ToString("ddd", CultureInfo.CurrentCulture) + "; ");

			if ((week & ElementClockWeek.Week.Wednesday) != 0)
				stringBuilder.Append(new DateTime(2010, 8, 4).ToString("ddd", CultureInfo.CurrentCulture) + "; ");

			if ((week & ElementClockWeek.Week.Thursday) != 0)
				stringBuilder.Append(new DateTime(2010, 8, 5).ToString("ddd", CultureInfo.CurrentCulture) + "; ");

			if ((week & ElementClockWeek.Week.Friday) != 0)
				stringBuilder.Append(new DateTime(2010, 8, 6).ToString("ddd", CultureInfo.CurrentCulture) + "; ");

			if ((week & ElementClockWeek.Week.Saturday) != 0)
				stringBuilder.Append(new DateTime(2010, 8, 7).ToString("ddd", CultureInfo.CurrentCulture) + "; ");

			if ((week & ElementClockWeek.Week.Sunday) != 0)
				stringBuilder.Append(new DateTime(2010, 8, 8).ToString("ddd", CultureInfo.CurrentCulture) + "; ");

			// Drops the trailing "; " separator. With no flags set, the builder is empty and the
			// result is an empty string. Monday and Friday in an English culture give "Mon; Fri".
			return (stringBuilder.Length < 2) ? "" : stringBuilder.ToString(0, stringBuilder.Length - 2);
		}
	}
}

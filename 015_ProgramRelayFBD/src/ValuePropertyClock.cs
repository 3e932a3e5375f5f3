/*
 * Stores a date and time with a mask choosing which of second, minute, hour, day and month are in
 * use. TrySetValue parses day.month hour:minute:second text into the date before handing the
 * original value to the base class. ConvertToInt32 packs the masked parts into one unsigned word,
 * and ToString shows each masked-out part as two dashes.
 */
using System;
using System.Globalization;

namespace ProgramRelayFBD {
	[Serializable]
	public class ValuePropertyClock : ValueProperty {
		[Flags]
		public enum UseMask : int {
			second = 0x01,
			minute = 0x02,
			hour = 0x04,
			day = 0x08,
			month = 0x10
		}

		/// <summary>
		/// All five parts are in use by default.
		/// </summary>
		private UseMask mask = UseMask.second | UseMask.minute | UseMask.hour | UseMask.day | UseMask.month;
		private DateTime date;
		/// <summary>
		/// When false, ConvertToInt32 writes all five mask bits.
		/// </summary>
		private bool usingMask;

		public bool UsingMask { get { return this.usingMask; } set { this.usingMask = value; } }
		public DateTime Date { get { return this.date; } set { this.date = value; } }
		internal UseMask Mask { get { return this.mask; } set { this.mask = value; } }

		public ValuePropertyClock() { }

		public ValuePropertyClock(DateTime value, bool usingMask) : base(value) {
			this.date = value;
			this.usingMask = usingMask;
		}

		public override bool TrySetValue(object value) {
			// Parsing uses the current culture's format info. Text that does not match leaves both
			// the date and the base value unchanged.
			if (DateTime.TryParseExact(value.ToString(), "dd.MM H:mm:ss", System.Globalization.DateTimeFormatInfo.CurrentInfo, System.Globalization.DateTimeStyles.None, out DateTime result)) {
				this.date = result;
				return base.TrySetValue(value);
			} else
				return false;
		}

		internal uint ConvertToInt32() {
			// Layout: second in bits 0–5, minute 6–11, hour 12–16, day 17–21, month 22–25 and the
			// mask in 26–30. A part whose mask bit is clear packs as zero. For example, with all
			// parts in use and usingMask false, 15.03 10:20:30 packs 30, 20<<6, 10<<12, 15<<17,
			// 3<<22 and 31<<26.
			uint num = (uint)(
				((this.Mask & UseMask.second) != 0 ? this.date.Second : 0) |
				((this.Mask & UseMask.minute) != 0 ? this.date.Minute : 0) << 6 |
				((this.Mask & UseMask.hour) != 0 ? this.date.Hour : 0) << 12 |
				((this.Mask & UseMask.day) != 0 ? this.date.Day : 0) << 17 |
				((this.Mask & UseMask.month) != 0 ? this.date.Month : 0) << 22 |
				(this.UsingMask ? (int)this.mask : 0x1F) << 26
			);

			return num;
		}


	    public override string ToString() {
			// The hour is not zero-padded while the other parts use two digits, so the output
			// looks like 05.03 7:04:09. That matches the pattern TrySetValue parses, but any
			// dashes make the text fail to parse.
			return string.Format("{0}.{1} {2}:{3}:{4}",
				(this.Mask & UseMask.day) == 0 ? "--" : this.date.Day.ToString("D2", CultureInfo.CurrentCulture),
				(this.Mask & UseMask.month) == 0 ? "--" : this.date.Month.ToString("D2", CultureInfo.CurrentCulture),
				(this.Mask & UseMask.hour) == 0 ? "--" : this.date.Hour.ToString(CultureInfo.CurrentCulture),
				(this.Mask & UseMask.minute) == 0 ? "--" : this.date.Minute.ToString("D2", CultureInfo.CurrentCulture),
				(this.Mask & UseMask.second) == 0 ? "--" : this.date.Second.ToString("D2", CultureInfo.CurrentCulture)
			);
		}

	    public override object Clone() {
			// Sets the clock fields on the base clone so the copy keeps the same date, mask and
			// masking flag.
			ValuePropertyClock timeProperty = base.Clone() as ValuePropertyClock;
			timeProperty.date = this.date;
			timeProperty.mask = this.mask;
			timeProperty.usingMask = this.usingMask;
			return timeProperty;
		}
	}
}

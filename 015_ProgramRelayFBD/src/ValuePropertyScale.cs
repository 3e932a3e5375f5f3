/*
 * Holds a time stored in seconds and shown in a chosen unit. SetScale sets the number of seconds
 * per unit. TrySetValue multiplies entered text by that factor, ToString divides it back out, and
 * GetValueMs rounds the stored seconds to milliseconds.
 */
using Jalmenex.ProgrammableRelay;
using System;
using System.Globalization;

namespace ProgramRelayFBD {
	[Serializable]
	public class ValuePropertyScale : ValueProperty {
		protected float scaleTimeValue = 1f;

		internal float ScaleTimeValue { get { return this.scaleTimeValue; } }

	    public ValuePropertyScale() {
		}

		public ValuePropertyScale(object value, object min, object max) : base(value, min, max) {
		}

	    public override bool TrySetValue(object value) {
			// Commas become dots so either decimal separator parses. For example, "1,5" with the
			// minute scale stores 90.
			return base.TrySetValue(Convert.ToSingle(value.ToString().Replace(",", "."), CultureInfo.InvariantCulture) * this.scaleTimeValue);
		}

		internal float GetValueScale() {
			return Convert.ToSingle(this.Value) / this.ScaleTimeValue;
		}

		internal uint GetValueMs() {
			// Adding 0.5 before flooring rounds half up: 1.0004 s gives 1000 ms, and 1.0006 s
			// gives 1001 ms.
			return (uint)Math.Floor(Convert.ToSingle(this.Value) * 1000f + 0.5);
		}

	    public override string ToString() {
			return GetValueScale().ToString();
		}

	    public override object Clone() {
			ValuePropertyScale clone = base.Clone() as ValuePropertyScale;
			clone.scaleTimeValue = this.scaleTimeValue;
			return clone;
		}

		internal void SetScale(TimeScale scale) {
			// An unlisted scale keeps the current factor. Changing the scale does not rescale the
			// stored seconds; it only changes how they are entered and shown.
			switch (scale) {
				case TimeScale.Sec:
					this.scaleTimeValue = 1.0f;
					break;

				case TimeScale.Min:
					this.scaleTimeValue = 60.0f;
					break;

				case TimeScale.Hour:
					this.scaleTimeValue = 3600.0f;
					break;

				case TimeScale.Day:
					this.scaleTimeValue = 86400.0f;
					break;
			}
		}

	    public override string GetExportType() {
			return typeof(TimeSpan).FullName;
		}
	}
}

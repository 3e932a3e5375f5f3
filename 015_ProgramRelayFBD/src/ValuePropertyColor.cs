/*
 * Holds a Color value and formats it as its red, green and blue components, leaving alpha out.
 * ToString needs the stored value to be a Color.
 */
using Jalmenex.ProgrammableRelay;
using System;
using System.Drawing;

namespace ProgramRelayFBD {
	[Serializable]
	public class ValuePropertyColor : ValueProperty {
		public ValuePropertyColor() { }
		public ValuePropertyColor(object value) : base(value) { }

		public override string ToString() {
			Color color = (Color)this.Value;
			return string.Format("[R={0}, G={1}, B={2}]", color.R, color.G, color.B);
		}
	}
}

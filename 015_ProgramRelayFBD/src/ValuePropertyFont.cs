/*
 * Holds a font as a FontValue and handles its own binary serialization, writing only the font
 * name, size and style. The deserializing constructor reads those three entries. When they are
 * absent, it falls back to an entry holding a whole Font, stored under the base class's value
 * field name.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ValueObjects;
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Text;

namespace ProgramRelayFBD {
	[Serializable]
	public class ValuePropertyFont : ValueProperty, ISerializable {
		public ValuePropertyFont() { }
		public ValuePropertyFont(FontValue value) : base(value) { }

		private ValuePropertyFont(SerializationInfo info, StreamingContext sc) {
			try {
				string fontName = info.GetString("fontName");
				float size = info.GetSingle("fontSize");
				FontStyle style = (FontStyle)info.GetValue("fontStyle", typeof(FontStyle));

				this.value = new FontValue(fontName, size, style);
			} catch (SerializationException) {
				// SerializationInfo throws SerializationException for a missing entry name, which
				// sends data without fontName down this path.
				this.value = FontValue.FromFont((Font)info.GetValue("ValueProperty+value", typeof(Font)));
			}
		}

	    public override string ToString() {
			FontValue fontValue = (FontValue)this.Value;
			return fontValue.Name + ", " + fontValue.Size;
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context) {
			FontValue fontValue = (FontValue)this.value;
			info.AddValue("fontName", fontValue.Name);
			info.AddValue("fontSize", fontValue.Size);
			info.AddValue("fontStyle", fontValue.Style);
		}
	}
}

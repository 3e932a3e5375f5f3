/*
 * Value object capturing a font's name, size and style; equality compares these three values, so
 * fonts that agree on all three are equal whatever else differs.
 */
using System.Collections.Generic;
using System.Drawing;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ValueObjects
{
	public sealed class FontValue : ValueObject<FontValue>
	{
		public string Name { get; }
		public float Size { get; }
		public FontStyle Style { get; }

		internal FontValue(string name, float size, FontStyle style = FontStyle.Regular)
		{
			Name = name;
			Size = size;
			Style = style;
		}

		protected override IEnumerable<object> GetEqualityAttributes()
		{
			yield return Name;
			yield return Size;
			yield return Style;
		}

		internal static FontValue FromFont(Font font)
		{
			// Copies only name, size and style, so other Font properties such as its unit are not
			// kept.
			return new FontValue(font.Name, font.Size, font.Style);
		}
	}
}

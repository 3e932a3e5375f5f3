// Stands in for Nevron.UI.WinForm.Controls' palette: the colour scheme a Nevron control paints
// with. Only the colours that the parts read or set are kept.
using System.Drawing;
using Nevron.UI;

namespace Nevron.UI.WinForm.Controls
{
	public enum ColorScheme
	{
		Default,
		Office2007Black,
		Office2007Blue,
		OfficeWhite,
		Metro,
		Custom,
		LunaSilver,
		Office2007Silver,
		Olive
	}

	public class NColorTable
	{
		public Color Highlight { get; set; } = SystemColors.Highlight;
	}

	public class NPalette
	{
		public ColorScheme Scheme { get; set; }
		public ColorScheme BaseScheme { get; set; }
		public BlendStyle BlendStyle { get; set; }
		public Color Window { get; set; } = SystemColors.Window;
		public Color Control { get; set; } = SystemColors.Control;
		public Color ControlText { get; set; } = SystemColors.ControlText;
		public Color HighlightDark { get; set; } = SystemColors.Highlight;
		public NColorTable ColorTable { get; } = new NColorTable();
	}
}

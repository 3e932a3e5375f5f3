// Stands in for Nevron.UI: the shared UI values (tooltips, paddings, theme fonts, borders,
// item drag and drop effects) that the Nevron WinForms controls take.
using System;
using System.Drawing;

namespace Nevron.UI
{
	public enum BlendStyle
	{
		Solid,
		Gradient,
		Glossy,
		Glossy2,
		Glass,
		OfficeWhiteBlue,
		SolidGlow
	}

	public enum TextRenderMode
	{
		GDI
	}

	[Flags]
	public enum AutoSizeMask
	{
		None = 0,
		Width = 1,
		Height = 2
	}

	[Flags]
	public enum ImageSizeMode
	{
		Default = 0,
		ActualSizeMeasure = 1,
		CropAtBounds = 2
	}

	public enum BorderStyle3D
	{
		None,
		Flat,
		Single,
		Etched,
		Raised,
		Sunken,
		FixedSingle
	}

	public enum ItemDragDropEffect
	{
		None,
		Insert,
		Nest
	}

	public class NTooltipInfo
	{
		public string CaptionText { get; set; }
		public Image CaptionImage { get; set; }
		public string ContentText { get; set; }
		public string FooterText { get; set; }
		public Image FooterImage { get; set; }
	}

	public class NBorder
	{
		public BorderStyle3D Style { get; set; } = BorderStyle3D.Single;
	}

	public struct NPadding
	{
		public NPadding(int all)
		{
			Left = Top = Right = Bottom = all;
		}

		public NPadding(int left, int top, int bottom, int right)
		{
			Left = left;
			Top = top;
			Bottom = bottom;
			Right = right;
		}

		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }

		public int All
		{
			get => Left == Top && Top == Right && Right == Bottom ? Left : -1;
			set => Left = Top = Right = Bottom = value;
		}
	}

	public class NThemeFontInfo
	{
		public NThemeFontInfo()
		{
		}

		public NThemeFontInfo(string name, float size, Nevron.GraphicsCore.FontStyleEx style)
		{
			Font = new Font(name, size, (FontStyle)style);
		}

		public Font Font { get; set; }
	}

	public class NStandard3DFrameStyle
	{
		public NStandard3DFrameStyle(BorderStyle3D style, Color light, Color lightLight, Color dark, Color darkDark)
		{
			Style = style;
			Colors = new[] { light, lightLight, dark, darkDark };
		}

		public BorderStyle3D Style { get; }
		public Color[] Colors { get; }
	}

	public class NHyperLinkEventArgs : EventArgs
	{
		public NHyperLinkEventArgs(string url)
		{
			Url = url;
		}

		public string Url { get; }
	}
}

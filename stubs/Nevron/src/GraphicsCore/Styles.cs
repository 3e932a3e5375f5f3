// Stands in for Nevron.GraphicsCore's styles: fill, stroke, font and text styles, margins and
// lengths, which the diagram's shapes keep and the view paints with.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Nevron
{
	public enum HorzAlign
	{
		Left,
		Center,
		Right
	}

	public enum VertAlign
	{
		Top,
		Center,
		Bottom
	}
}

namespace Nevron.GraphicsCore
{
	public enum LinePattern
	{
		Solid,
		Dash,
		Dot,
		DashDot,
		Custom
	}

	public enum MapLayout
	{
		Stretched,
		Centered,
		Tiled
	}

	public enum BackplaneShape
	{
		Rectangle,
		Ellipse
	}

	public enum CursorType
	{
		Default,
		Arrow,
		Hand,
		Forbidden,
		Cross,
		SizeAll
	}

	[Flags]
	public enum FontStyleEx
	{
		Regular = 0,
		Bold = 1,
		Italic = 2,
		Underline = 4,
		Strikeout = 8
	}

	public enum NGraphicsUnit
	{
		Pixel,
		Point,
		Millimeter
	}

	[Serializable]
	public struct NLength
	{
		public NLength(float value)
		{
			Value = value;
		}

		public float Value { get; set; }
		public static implicit operator NLength(float value) => new NLength(value);
	}

	[Serializable]
	public struct NPointL
	{
		public NPointL(float x, float y)
		{
			X = new NLength(x);
			Y = new NLength(y);
		}

		public NLength X { get; set; }
		public NLength Y { get; set; }
	}

	[Serializable]
	public abstract class NFillStyle : ICloneable
	{
		public abstract Brush CreateBrush(RectangleF bounds);
		public virtual object Clone() => MemberwiseClone();
	}

	[Serializable]
	public class NColorFillStyle : NFillStyle
	{
		public NColorFillStyle()
		{
		}

		public NColorFillStyle(Color color)
		{
			Color = color;
		}

		public Color Color { get; set; }
		public override Brush CreateBrush(RectangleF bounds) => new SolidBrush(Color);
	}

	[Serializable]
	public class NTextureMappingStyle
	{
		public MapLayout MapLayout { get; set; }
	}

	[Serializable]
	public class NImageFillStyle : NFillStyle
	{
		public NImageFillStyle(Image image)
		{
			Image = image;
		}

		public Image Image { get; set; }
		public NTextureMappingStyle TextureMappingStyle { get; set; } = new NTextureMappingStyle();

		/// <summary>
		/// The bounds and TextureMappingStyle are not used here: the TextureBrush tiles the image
		/// from the origin of the drawing surface whatever MapLayout says, unlike Nevron, which
		/// lays the image out in the filled area as the mapping style sets (stretched, centered or
		/// tiled).
		/// </summary>
		public override Brush CreateBrush(RectangleF bounds) =>
			Image == null ? new SolidBrush(Color.Transparent) : new TextureBrush(Image);
	}

	[Serializable]
	public class NStrokeStyle : ICloneable
	{
		public NStrokeStyle()
		{
		}

		public NStrokeStyle(Color color) : this(1, color)
		{
		}

		public NStrokeStyle(float width, Color color)
		{
			Width = width;
			Color = color;
		}

		public float Width { get; set; } = 1;
		public Color Color { get; set; } = Color.Black;
		public LinePattern Pattern { get; set; }
		public ushort CustomPattern { get; set; }
		public DashCap DashCap { get; set; }

		/// <summary>
		/// A pen for a scene whose pixel at 100 % is that long: the width is in pixels.
		/// </summary>
		public Pen CreatePen(float pixel)
		{
			var pen = new Pen(Color, Width * pixel) { DashCap = DashCap };
			switch (Pattern)
			{
				case LinePattern.Dash:
					pen.DashStyle = DashStyle.Dash;
					break;
				case LinePattern.Dot:
					pen.DashStyle = DashStyle.Dot;
					break;
				case LinePattern.DashDot:
					pen.DashStyle = DashStyle.DashDot;
					break;
				// A custom pattern draws as a plain dash in this stub and CustomPattern is never
				// read, unlike Nevron, which draws the dashes that the bits of CustomPattern set.
				case LinePattern.Custom:
					pen.DashStyle = DashStyle.Dash;
					break;
			}
			return pen;
		}

		public object Clone() => MemberwiseClone();
	}

	[Serializable]
	public class NFontStyle : ICloneable
	{
		public NFontStyle() : this(SystemFonts.DefaultFont.Name, 9)
		{
		}

		public NFontStyle(string name, float size) : this(name, size, System.Drawing.FontStyle.Regular)
		{
		}

		public NFontStyle(string name, float size, System.Drawing.FontStyle style)
		{
			Name = name;
			EmSize = new NLength(size);
			Style = (FontStyleEx)style;
		}

		public NFontStyle(Font font) : this(font.Name, font.Size, font.Style)
		{
		}

		public string Name { get; set; }
		public NLength EmSize { get; set; }
		public FontStyleEx Style { get; set; }

		public Font CreateFont(float scale = 1) =>
			new Font(Name, Math.Max(1, EmSize.Value * scale), (System.Drawing.FontStyle)Style, GraphicsUnit.Point);

		public object Clone() => MemberwiseClone();
	}

	[Serializable]
	public class NStringFormatStyle
	{
		public HorzAlign HorzAlign { get; set; } = HorzAlign.Center;
		public VertAlign VertAlign { get; set; } = VertAlign.Center;

		public StringFormat CreateStringFormat() => new StringFormat
		{
			Alignment = (StringAlignment)(int)HorzAlign,
			LineAlignment = (StringAlignment)(int)VertAlign
		};
	}

	[Serializable]
	public class NStandardFrameStyle
	{
		public Color InnerBorderColor { get; set; } = Color.Black;
	}

	[Serializable]
	public class NBackplaneStyle
	{
		public bool Visible { get; set; }
		public BackplaneShape Shape { get; set; }
		public NFillStyle FillStyle { get; set; } = new NColorFillStyle(Color.White);
		public NStandardFrameStyle StandardFrameStyle { get; set; } = new NStandardFrameStyle();
	}

	[Serializable]
	public class NTextStyle : ICloneable
	{
		public NTextStyle()
		{
		}

		public NTextStyle(NFontStyle fontStyle)
		{
			FontStyle = fontStyle;
		}

		public NTextStyle(NFontStyle fontStyle, Color color) : this(fontStyle)
		{
			FillStyle = new NColorFillStyle(color);
		}

		public NTextStyle(Font font, Color color) : this(new NFontStyle(font), color)
		{
		}

		public NFontStyle FontStyle { get; set; } = new NFontStyle();
		public NFillStyle FillStyle { get; set; } = new NColorFillStyle(Color.Black);
		public NStringFormatStyle StringFormatStyle { get; set; } = new NStringFormatStyle();
		public NBackplaneStyle BackplaneStyle { get; set; } = new NBackplaneStyle();
		public NPointL Offset { get; set; }

		public object Clone()
		{
			var clone = (NTextStyle)MemberwiseClone();
			clone.FontStyle = (NFontStyle)FontStyle?.Clone();
			clone.FillStyle = (NFillStyle)FillStyle?.Clone();
			return clone;
		}
	}

	/// <summary>
	/// The cursor over an element: one of the standard types, or a cursor of its own.
	/// </summary>
	[Serializable]
	public class NCursorAttribute
	{
		private CursorType _type;

		[NonSerialized]
		private System.Windows.Forms.Cursor _cursor;

		public CursorType Type
		{
			get => _type;
			set
			{
				_type = value;
				_cursor = null;
			}
		}

		public System.Windows.Forms.Cursor Cursor
		{
			get => _cursor ?? FromType(_type);
			set => _cursor = value;
		}

		private static System.Windows.Forms.Cursor FromType(CursorType type)
		{
			switch (type)
			{
				case CursorType.Arrow:
					return System.Windows.Forms.Cursors.Arrow;
				case CursorType.Hand:
					return System.Windows.Forms.Cursors.Hand;
				case CursorType.Forbidden:
					return System.Windows.Forms.Cursors.No;
				case CursorType.Cross:
					return System.Windows.Forms.Cursors.Cross;
				case CursorType.SizeAll:
					return System.Windows.Forms.Cursors.SizeAll;
				default:
					return System.Windows.Forms.Cursors.Default;
			}
		}
	}

	[Serializable]
	public class NBackgroundStyle
	{
		public NFillStyle FillStyle { get; set; }
	}

	/// <summary>
	/// An affine transform: M11, M12, M21, M22 and the offset DX, DY.
	/// </summary>
	[Serializable]
	public class NMatrix2DF
	{
		public NMatrix2DF() : this(1, 0, 0, 1, 0, 0)
		{
		}

		public NMatrix2DF(float m11, float m12, float m21, float m22, float dx, float dy)
		{
			M11 = m11;
			M12 = m12;
			M21 = m21;
			M22 = m22;
			DX = dx;
			DY = dy;
		}

		public float M11 { get; set; }
		public float M12 { get; set; }
		public float M21 { get; set; }
		public float M22 { get; set; }
		public float DX { get; set; }
		public float DY { get; set; }

		public NPointF TransformPoint(NPointF p) => new NPointF(p.X * M11 + p.Y * M21 + DX, p.X * M12 + p.Y * M22 + DY);

		public NRectangleF TransformBounds(NRectangleF r)
		{
			var a = TransformPoint(r.Location);
			var b = TransformPoint(new NPointF(r.Right, r.Bottom));
			return NRectangleF.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
		}

		public NRectangleF InvertRect(NRectangleF r) => Inverse().TransformBounds(r);

		public NPointF InvertPoint(NPointF p) => Inverse().TransformPoint(p);

		private NMatrix2DF Inverse()
		{
			var det = M11 * M22 - M12 * M21;
			return new NMatrix2DF(M22 / det, -M12 / det, -M21 / det, M11 / det,
				(M21 * DY - M22 * DX) / det, (M12 * DX - M11 * DY) / det);
		}

		public Matrix ToMatrix() => new Matrix(M11, M12, M21, M22, DX, DY);
	}
}

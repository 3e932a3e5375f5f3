// Stands in for the rest of Nevron.Diagram and Nevron.GraphicsCore that the parts use: mouse
// events of a view, the paint context and its text renderer, measurement units, persistent
// sections, port filters and the system images.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Nevron.GraphicsCore.Renderers;

namespace Nevron.Diagram
{
	public class NMouseEventArgs : EventArgs
	{
		public NMouseEventArgs(NView view, MouseButtons button, NPointF scenePoint, INNode hitNode, int clicks = 1)
		{
			View = view;
			Button = button;
			ScenePoint = scenePoint;
			HitNode = hitNode;
			Clicks = clicks;
		}

		public NView View { get; }
		public MouseButtons Button { get; }
		public NPointF ScenePoint { get; }
		public INNode HitNode { get; }

		/// <summary>
		/// Presses of the button in a row: 2 for the second press of a double click.
		/// </summary>
		public int Clicks { get; }
	}

	public class NBackgroundStyleRenderer
	{
		private readonly Graphics _graphics;

		internal NBackgroundStyleRenderer(Graphics graphics)
		{
			_graphics = graphics;
		}

		public void PaintBackground(NBackgroundStyle style, NRectangleF bounds)
		{
			if (style?.FillStyle == null)
			{
				return;
			}
			using (var brush = style.FillStyle.CreateBrush(bounds))
			{
				_graphics.FillRectangle(brush, (RectangleF)bounds);
			}
		}
	}

	/// <summary>
	/// What a shape paints with: the graphics, which draws the scene's units through the scene to
	/// device transform, the length of a pixel at 100 % in those units, and the renderers.
	/// </summary>
	public class NPaintContext
	{
		public NPaintContext(Graphics graphics, NMatrix2DF sceneToDevice, float pixel)
		{
			Graphics = graphics;
			SceneToDevice = sceneToDevice;
			Pixel = pixel;
			TextRenderer = new NTextRenderer(graphics, pixel);
			BackgroundStyleRenderer = new NBackgroundStyleRenderer(graphics);
		}

		public Graphics Graphics { get; }
		public NMatrix2DF SceneToDevice { get; }
		public float Pixel { get; }
		public NTextRenderer TextRenderer { get; }
		public NBackgroundStyleRenderer BackgroundStyleRenderer { get; }

		/// <summary>
		/// A font of the style, its size in points drawn at that size at 100 %.
		/// </summary>
		public Font CreateFont(NFontStyle fontStyle) => fontStyle.CreateFont(Pixel);
	}

	public enum NMetricUnit
	{
		Pixel,
		Millimeter,
		Point
	}

	public static class NDR
	{
		public const string TransactionPaste = "Paste";
	}
}

namespace Nevron.Diagram.Filters
{
	public class NPortTypeFilter : NFilter
	{
		private readonly bool _inward;
		private readonly bool _outward;

		public NPortTypeFilter(bool inward, bool outward)
		{
			_inward = inward;
			_outward = outward;
		}

		public override bool Filter(object obj) => obj is NPort port &&
			(port.Type == NPortType.InwardAndOutward || (_inward && port.Type == NPortType.Inward) || (_outward && port.Type == NPortType.Outward));
	}
}

namespace Nevron.Diagram.Extensions
{
	/// <summary>
	/// A named object saved beside a drawing.
	/// </summary>
	[Serializable]
	public class NPersistentSection
	{
		public NPersistentSection()
		{
		}

		public NPersistentSection(string name, object obj)
		{
			Name = name;
			Object = obj;
		}

		public string Name { get; set; }
		public object Object { get; set; }
	}

	[Serializable]
	public class NPersistentDocument
	{
		public List<NPersistentSection> Sections { get; } = new List<NPersistentSection>();
	}
}

namespace Nevron.GraphicsCore
{
	public enum NTextLayoutType
	{
		ClipText,
		WrapText
	}

	public class NGraphics
	{
		public NGraphics(Nevron.Diagram.NPaintContext context)
		{
			DeviceGraphics = context.Graphics;
		}

		public Graphics DeviceGraphics { get; }
	}

	/// <summary>
	/// Converts lengths between units at the resolution of a device.
	/// </summary>
	public class NMeasurementUnitConverter
	{
		private readonly float _dpiX;
		private readonly float _dpiY;

		public NMeasurementUnitConverter(float dpiX, float dpiY)
		{
			_dpiX = dpiX;
			_dpiY = dpiY;
		}

		/// <summary>
		/// Converts a horizontal length from one unit to another.
		/// </summary>
		public float ConvertX(NGraphicsUnit from, Nevron.Diagram.NMetricUnit to, float value) => Convert(_dpiX, from, to, value);

		/// <summary>
		/// Converts a vertical length from one unit to another.
		/// </summary>
		public float ConvertY(NGraphicsUnit from, Nevron.Diagram.NMetricUnit to, float value) => Convert(_dpiY, from, to, value);

		private static float Convert(float dpi, NGraphicsUnit from, Nevron.Diagram.NMetricUnit to, float value)
		{
			var millimeters = from == NGraphicsUnit.Pixel ? value * 25.4f / dpi : from == NGraphicsUnit.Point ? value * 25.4f / 72 : value;
			return to == Nevron.Diagram.NMetricUnit.Pixel ? millimeters * dpi / 25.4f : to == Nevron.Diagram.NMetricUnit.Point ? millimeters * 72 / 25.4f : millimeters;
		}
	}
}

namespace Nevron.GraphicsCore.Renderers
{
	public class NTextRenderer
	{
		private readonly Graphics _graphics;
		private readonly float _fontScale;

		public NTextRenderer(Graphics graphics, float fontScale)
		{
			_graphics = graphics;
			_fontScale = fontScale;
		}

		/// <summary>
		/// The size the text takes when painted with the style within the bounds' width.
		/// </summary>
		public NSizeF MeasureText(NTextStyle textStyle, string text, NRectangleF bounds)
		{
			if (!lIIlIIlI(textStyle, text))
			{
				return NSizeF.Empty;
			}
			using (var font = textStyle.FontStyle.CreateFont(_fontScale))
			using (var format = textStyle.StringFormatStyle.CreateStringFormat())
			{
				return _graphics.MeasureString(text, font, new SizeF(bounds.Width, bounds.Height), format);
			}
		}

		public void PaintText(NTextStyle textStyle, string text, NRectangleF bounds, bool clip, NTextLayoutType layout)
		{
			if (!lIIlIIlI(textStyle, text))
			{
				return;
			}
			using (var font = textStyle.FontStyle.CreateFont(_fontScale))
			using (var brush = (textStyle.FillStyle ?? new NColorFillStyle(Color.Black)).CreateBrush(bounds))
			using (var format = textStyle.StringFormatStyle.CreateStringFormat())
			{
				if (layout == NTextLayoutType.ClipText)
				{
					format.FormatFlags |= StringFormatFlags.NoWrap;
				}
				_graphics.DrawString(text, font, brush, bounds, format);
			}
		}

		/// <summary>
		/// Whether the text can be painted with the style.
		/// </summary>
		private bool lIIlIIlI(NTextStyle textStyle, string text) =>
			!string.IsNullOrEmpty(text) && textStyle?.FontStyle != null && textStyle.FontStyle.EmSize.Value > 0;
	}
}

namespace Nevron.Collections
{
	/// <summary>
	/// A list of objects.
	/// </summary>
	[Serializable]
	public class NList : ArrayList
	{
	}
}

namespace Nevron.UI.WinForm
{
	public static class NSystemImages
	{
		public static Image Exclamation => SystemIcons.Exclamation.ToBitmap();
		public static Image Error => SystemIcons.Error.ToBitmap();
		public static Image Information => SystemIcons.Information.ToBitmap();
	}
}

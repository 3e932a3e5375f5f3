// Stands in for the Nevron diagram renderer: paints nodes plainly with their composed styles, in
// the units of the scene, with lines, fonts and marks sized in pixels at 100 %.
using System.Drawing;
using System.Linq;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace Nevron.Diagram.WinForm
{
	internal static class NPainter
	{
		internal static void Paint(Graphics graphics, NMatrix2DF sceneToDevice, float pixel, NNode node, NSelection selection)
		{
			var context = new NPaintContext(graphics, sceneToDevice, pixel);
			PaintNode(context, node);
			PaintSelection(context, node, selection);
		}

		internal static void PaintNode(NPaintContext context, NNode node)
		{
			if (node is NModel hidden && !hidden.Visible)
			{
				return;
			}
			if (node is NModel model)
			{
				model.Paint(context);
			}
			else
			{
				PaintDefault(context, node);
			}
		}

		/// <summary>
		/// What the node paints of its own, then its children.
		/// </summary>
		internal static void PaintDefault(NPaintContext context, NNode node)
		{
			var graphics = context.Graphics;
			var pixel = context.Pixel;
			switch (node)
			{
				case NPolyPathShape connector:
					PaintConnector(context, connector);
					break;
				case NTextPrimitive text:
					PaintText(context, text);
					break;
				case NPrimitiveModel primitive:
					PaintPrimitive(context, primitive);
					break;
				case NPort port:
					using (var brush = new SolidBrush(Color.SteelBlue))
					{
						graphics.FillRectangle(brush, port.Location.X - 2 * pixel, port.Location.Y - 2 * pixel, 4 * pixel, 4 * pixel);
					}
					break;
			}
			if (!(node is NPolyPathShape))
			{
				foreach (var child in node.ChildNodes)
				{
					PaintNode(context, child);
				}
			}
		}

		private static void PaintSelection(NPaintContext context, NNode node, NSelection selection)
		{
			if (selection == null)
			{
				return;
			}
			var pixel = context.Pixel;
			foreach (var model in new[] { node }.Concat(node.Descendants()).OfType<NModel>().Where(selection.Contains))
			{
				using (var pen = new Pen(SystemColors.Highlight, pixel) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
				{
					var b = model.Bounds;
					context.Graphics.DrawRectangle(pen, b.X - 2 * pixel, b.Y - 2 * pixel, b.Width + 4 * pixel, b.Height + 4 * pixel);
				}
			}
		}

		private static void PaintConnector(NPaintContext context, NPolyPathShape connector)
		{
			var points = connector.Points.Select(p => (PointF)p).ToArray();
			using (var pen = (connector.ComposeStyle().StrokeStyle ?? new NStrokeStyle()).CreatePen(context.Pixel))
			{
				if (points.Length > 1)
				{
					context.Graphics.DrawLines(pen, points);
				}
			}
			foreach (var label in connector.Labels.ChildNodes.OfType<NTextPrimitive>())
			{
				PaintText(context, label);
			}
		}

		private static void PaintPrimitive(NPaintContext context, NPrimitiveModel primitive)
		{
			var graphics = context.Graphics;
			var style = primitive.ComposeStyle();
			var bounds = (RectangleF)primitive.Bounds;
			if (style.FillStyle != null && !(primitive is NLinePath))
			{
				using (var brush = style.FillStyle.CreateBrush(bounds))
				{
					Fill(graphics, primitive, brush, bounds);
				}
			}
			using (var pen = (style.StrokeStyle ?? new NStrokeStyle()).CreatePen(context.Pixel))
			{
				switch (primitive)
				{
					case NLinePath line:
						graphics.DrawLine(pen, line.StartPoint, line.EndPoint);
						break;
					case NEllipsePath _:
						graphics.DrawEllipse(pen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
						break;
					case NPolygonPath polygon when polygon.Points != null && polygon.Points.Length > 1:
						graphics.DrawPolygon(pen, polygon.Points.Select(p => (PointF)p).ToArray());
						break;
					default:
						graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
						break;
				}
			}
		}

		private static void Fill(Graphics graphics, NPrimitiveModel primitive, Brush brush, RectangleF bounds)
		{
			switch (primitive)
			{
				case NEllipsePath _:
					graphics.FillEllipse(brush, bounds);
					break;
				case NPolygonPath polygon when polygon.Points != null && polygon.Points.Length > 2:
					graphics.FillPolygon(brush, polygon.Points.Select(p => (PointF)p).ToArray());
					break;
				default:
					graphics.FillRectangle(brush, bounds);
					break;
			}
		}

		internal static void PaintText(NPaintContext context, NTextPrimitive text)
		{
			var graphics = context.Graphics;
			if (string.IsNullOrEmpty(text.Text))
			{
				return;
			}
			var style = text.ComposeStyle().TextStyle ?? new NTextStyle();
			var bounds = (RectangleF)text.Bounds;
			if (style.BackplaneStyle?.Visible == true && style.BackplaneStyle.FillStyle != null)
			{
				using (var back = style.BackplaneStyle.FillStyle.CreateBrush(bounds))
				using (var frame = new Pen(style.BackplaneStyle.StandardFrameStyle.InnerBorderColor, context.Pixel))
				{
					graphics.FillRectangle(back, bounds);
					graphics.DrawRectangle(frame, bounds.X, bounds.Y, bounds.Width, bounds.Height);
				}
			}
			using (var font = context.CreateFont(style.FontStyle))
			using (var brush = (style.FillStyle ?? new NColorFillStyle(Color.Black)).CreateBrush(bounds))
			using (var format = style.StringFormatStyle.CreateStringFormat())
			{
				graphics.DrawString(text.Text, font, brush, bounds, format);
			}
		}
	}
}

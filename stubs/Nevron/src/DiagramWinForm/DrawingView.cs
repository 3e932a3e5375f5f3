// Stands in for Nevron.Diagram.WinForm.NDrawingView: the view of a drawing document, with a
// page, a grid, hit testing, selection by click, moving the selection by dragging (unless a
// move tool of its controller is switched off) and the preview of what is dragged into it.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;

namespace Nevron.Diagram.WinForm
{
	/// <summary>
	/// Where a dragged shape started and where it is shown now.
	/// </summary>
	public class NPreview
	{
		public NRectangleF StartBounds { get; internal set; }
		public NRectangleF CurrentBounds { get; internal set; }
	}

	public class NPreviewManager
	{
		public NPreview Preview { get; internal set; }
	}

	public class NDrawingView : NView
	{
		private NPointF? _dragFrom;

		public NGrid Grid { get; } = new NGrid();
		public NGlobalVisibility GlobalVisibility { get; } = new NGlobalVisibility();
		public NInteractiveAppearance InteractiveAppearance { get; } = new NInteractiveAppearance();
		public NPreviewManager PreviewManager { get; } = new NPreviewManager();

		public new NDrawingDocument Document
		{
			get => base.Document as NDrawingDocument;
			set => base.Document = value;
		}

		/// <summary>
		/// Moves the nodes so that their top left corners sit on the grid.
		/// </summary>
		public void AlignToGrid(NNodeList nodes)
		{
			var cell = Grid.GetUsedCellSize();
			foreach (var model in nodes.OfType<NModel>())
			{
				var location = model.Location;
				var x = Grid.Origin.X + (float)Math.Round((location.X - Grid.Origin.X) / cell.Width) * cell.Width;
				var y = Grid.Origin.Y + (float)Math.Round((location.Y - Grid.Origin.Y) / cell.Height) * cell.Height;
				model.Translate(x - location.X, y - location.Y);
			}
			Invalidate();
		}

		/// <summary>
		/// Scrolls so that the node with the id is in the middle of the client area.
		/// </summary>
		/// <summary>
		/// Scrolls the node of the id to the middle of the view; throws ElementNotFoundException
		/// when no node of the document has the id.
		/// </summary>
		public void ScrollClientRectangleToNode(Guid id)
		{
			var model = FindModel(id) ?? throw new ElementNotFoundException(id);
			var center = model.Bounds.Center;
			var half = DeviceToScene(new NPointF(ClientSize.Width / 2f, ClientSize.Height / 2f)) - ScrollOffset;
			ScrollOffset = new NPointF(Math.Max(0, center.X - half.X), Math.Max(0, center.Y - half.Y));
			Invalidate();
		}

		public void ScrollClientAndSelectNode(Guid id)
		{
			ScrollClientRectangleToNode(id);
			var model = FindModel(id);
			if (model != null)
			{
				Selection.SingleSelect(model);
			}
		}

		private NModel FindModel(Guid id) => Document?.Descendants().OfType<NModel>().FirstOrDefault(node => node.UniqueId == id);

		/// <summary>
		/// The topmost shape of the active layer within a few pixels at 100 % of the point, a line
		/// within a few pixels of one of its segments.
		/// </summary>
		public INNode HitTest(NPointF point)
		{
			var layer = Document?.ActiveLayer;
			var unit = UnitSize;
			return layer?.Nodes.OfType<NModel>().LastOrDefault(model =>
			{
				if (model is NPolyPathShape)
				{
					return Contains(model, point, new NSizeF(1 / unit.Width, 1 / unit.Height));
				}
				var bounds = model.Bounds;
				bounds.Inflate(3 / unit.Width, 3 / unit.Height);
				return bounds.Contains(point);
			});
		}

		/// <summary>
		/// The nodes of the document at the client point at any depth, the topmost first.
		/// </summary>
		public NNodeList HitTestDocument(NPointF devicePoint, INFilter filter) =>
			HitTestViewContent(devicePoint, -1, filter);

		public INNode LastActiveDocumentContentHit(NPointF devicePoint, int depth, INFilter filter) =>
			HitTestViewContent(devicePoint, depth, filter).FirstOrDefault();

		/// <summary>
		/// Shows what a transaction changed, and tells the user what went wrong when it failed.
		/// </summary>
		public void ProcessTransactionResult(NTransactionResult result)
		{
			SmartRefresh();
			if (!result.Succeeded && result.ErrorLog.Count > 0)
			{
				MessageBox.Show(this, string.Join(Environment.NewLine, result.ErrorLog), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		protected override void PaintDocument(Graphics graphics)
		{
			var page = (RectangleF)Document.Bounds;
			var pixel = 1 / UnitSize.Width;
			graphics.FillRectangle(Brushes.White, page);
			if (Grid.Visible && Grid.GridStyle != GridStyle.Hide)
			{
				PaintGrid(graphics, page, pixel);
			}
			base.PaintDocument(graphics);
			foreach (var tool in Controller.Tools.OfType<NCreateConnectorTool>().Where(t => t.IsActive && t.Preview is NNode))
			{
				NPainter.Paint(graphics, SceneToDevice, pixel, (NNode)tool.Preview, null);
			}
			foreach (var port in Controller.Tools.OfType<NCreateConnectorTool>().SelectMany(tool => tool.HighlightedPorts))
			{
				graphics.FillRectangle(Brushes.OrangeRed, port.Location.X - 3 * pixel, port.Location.Y - 3 * pixel, 6 * pixel, 6 * pixel);
			}
			var preview = PreviewManager.Preview;
			if (preview != null)
			{
				using (var pen = new Pen(SystemColors.Highlight, pixel) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot })
				{
					var bounds = preview.CurrentBounds;
					graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
				}
			}
		}

		private void PaintGrid(Graphics graphics, RectangleF page, float pixel)
		{
			var cell = Grid.GetUsedCellSize();
			if (cell.Width <= 0 || cell.Height <= 0)
			{
				return;
			}
			using (var pen = new Pen(Color.Gainsboro, pixel))
			using (var brush = new SolidBrush(Color.Silver))
			{
				for (var x = page.Left + Grid.Origin.X; x <= page.Right; x += cell.Width)
				{
					if (Grid.GridStyle == GridStyle.Lines)
					{
						graphics.DrawLine(pen, x, page.Top, x, page.Bottom);
						continue;
					}
					for (var y = page.Top + Grid.Origin.Y; y <= page.Bottom; y += cell.Height)
					{
						graphics.FillRectangle(brush, x, y, pixel, pixel);
					}
				}
				for (var y = page.Top + Grid.Origin.Y; Grid.GridStyle == GridStyle.Lines && y <= page.Bottom; y += cell.Height)
				{
					graphics.DrawLine(pen, page.Left, y, page.Right, y);
				}
			}
		}

		/// <summary>
		/// Tells the innermost shape under the mouse that a button was pressed over it.
		/// </summary>
		protected override void OnContentMouseDown(MouseEventArgs e)
		{
			var hit = HitTestViewContent(Controller.MouseInfo.DevicePoint, -1, null).FirstOrDefault();
			INNode node = hit;
			while (node != null && !(node is NShape))
			{
				node = node.ParentNode;
			}
			(node as NShape)?.OnMouseDown(new NMouseEventArgs(this, e.Button, Controller.MouseInfo.ScenePoint, hit, e.Clicks));
		}

		protected override void OnUnhandledMouseDown(MouseEventArgs e)
		{
			var point = Controller.MouseInfo.ScenePoint;
			var hit = HitTest(point);
			if (hit == null)
			{
				Selection.DeselectAll();
				return;
			}
			if ((ModifierKeys & Keys.Control) != 0)
			{
				Selection.MultiSelect(hit);
			}
			else if (!Selection.Contains(hit))
			{
				Selection.SingleSelect(hit);
			}
			if (Controller.Tools.OfType<NMoveTool>().All(tool => tool.Enabled))
			{
				_dragFrom = point;
			}
		}

		protected override void OnUnhandledMouseMove(MouseEventArgs e)
		{
			if (_dragFrom == null || e.Button != MouseButtons.Left)
			{
				return;
			}
			var point = Controller.MouseInfo.ScenePoint;
			var dx = point.X - _dragFrom.Value.X;
			var dy = point.Y - _dragFrom.Value.Y;
			foreach (var model in Selection.Nodes.OfType<NModel>().Where(m => !m.Protection[AbilitiesMask.Move]))
			{
				model.Translate(dx, dy);
			}
			if (Document != null && (dx != 0 || dy != 0))
			{
				Document.IsModified = true;
			}
			_dragFrom = point;
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			_dragFrom = null;
		}
	}
}

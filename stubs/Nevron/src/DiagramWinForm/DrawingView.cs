// Stands in for Nevron.Diagram.WinForm.NDrawingView: the view of a drawing document, with a
// page, a grid, selection by click and moving the selection by dragging.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace Nevron.Diagram.WinForm
{
	public class NDrawingView : NView
	{
		private NPointF? _dragFrom;

		public NDrawingView()
		{
			Controller = new NController(this);
		}

		public NController Controller { get; }

		public NGrid Grid { get; } = new NGrid();
		public NGlobalVisibility GlobalVisibility { get; } = new NGlobalVisibility();
		public NInteractiveAppearance InteractiveAppearance { get; } = new NInteractiveAppearance();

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
		public void ScrollClientRectangleToNode(Guid id)
		{
			var model = Document?.Descendants().OfType<NModel>().FirstOrDefault(node => node.UniqueId == id);
			if (model == null)
			{
				return;
			}
			var center = model.Bounds.Center;
			ScrollOffset = new NPointF(Math.Max(0, center.X - ClientSize.Width / 2f / ScaleX),
				Math.Max(0, center.Y - ClientSize.Height / 2f / ScaleY));
			Invalidate();
		}

		public INNode HitTest(NPointF point)
		{
			var layer = Document?.ActiveLayer;
			return layer?.Nodes.OfType<NModel>().LastOrDefault(model =>
			{
				var bounds = model.Bounds;
				bounds.Inflate(3, 3);
				return bounds.Contains(point);
			});
		}

		protected override void PaintDocument(Graphics graphics)
		{
			var page = (RectangleF)Document.Bounds;
			graphics.FillRectangle(Brushes.White, page);
			if (Grid.Visible && Grid.GridStyle != GridStyle.Hide)
			{
				var cell = Grid.GetUsedCellSize();
				using (var pen = new Pen(Color.Gainsboro))
				{
					for (var x = page.Left + Grid.Origin.X; x <= page.Right && cell.Width > 0; x += cell.Width)
					{
						graphics.DrawLine(pen, x, page.Top, x, page.Bottom);
					}
					for (var y = page.Top + Grid.Origin.Y; y <= page.Bottom && cell.Height > 0; y += cell.Height)
					{
						graphics.DrawLine(pen, page.Left, y, page.Right, y);
					}
				}
			}
			base.PaintDocument(graphics);
		}

		/// <summary>
		/// Gives the event to the enabled tools in turn; true when one of them handled it.
		/// </summary>
		private bool ToTools(MouseEventArgs e, Func<NTool, bool> process)
		{
			Controller.MouseInfo.DevicePoint = e.Location;
			Controller.MouseInfo.ScenePoint = DeviceToScene(e.Location);
			foreach (var tool in Controller.Tools.ToList())
			{
				tool.Controller = Controller;
				if (tool.Enabled && process(tool))
				{
					return true;
				}
			}
			return false;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			if (ToTools(e, tool => tool.ProcessMouseDown(e)))
			{
				return;
			}
			var point = DeviceToScene(e.Location);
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
			_dragFrom = point;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (ToTools(e, tool => tool.ProcessMouseMove(e)))
			{
				return;
			}
			if (_dragFrom == null || e.Button != MouseButtons.Left)
			{
				return;
			}
			var point = DeviceToScene(e.Location);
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
			ToTools(e, tool => tool.ProcessMouseUp(e));
		}
	}
}

// Stands in for Nevron.Diagram.WinForm's tools: the mouse and keyboard handlers of a view
// (select, move, keyboard nudge, library drag, drag and drop target, connector and text
// creation, pan, in-place edit, context menu), with the steps that the parts' own tools
// override. The view gives each enabled tool its events in turn until one handles them.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace Nevron.Diagram.WinForm
{
	public enum MoveToolMode
	{
		Translate,
		CanvasMove
	}

	public enum MouseEvent
	{
		MiddleButtonDown,
		MiddleButtonUp
	}

	/// <summary>
	/// The names of the standard tools.
	/// </summary>
	public static class NDWFR
	{
		public const string ToolLibraryMove = "Library Move";
	}

	public abstract class NTool : ICloneable
	{
		private bool _enabled = true;

		public string Name { get; set; }
		public NController Controller { get; internal set; }
		public NDrawingView View => Controller?.View as NDrawingView;
		public NDrawingDocument Document => View?.Document;
		public bool IsActive { get; private set; }

		/// <summary>
		/// Where the mouse was when its button was last pressed.
		/// </summary>
		public NMouseInfo StartMouseInfo => Controller?.PressMouseInfo ?? new NMouseInfo();

		public virtual bool Enabled
		{
			get => _enabled;
			set => _enabled = value;
		}

		public virtual bool CanActivate() => Enabled && Controller != null;
		public virtual void Activate() => IsActive = true;
		public virtual void Deactivate() => IsActive = false;
		public virtual void Abort() => Deactivate();
		public virtual bool IsInputKey(Keys keyData) => false;
		public virtual bool ProcessMouseDown(MouseEventArgs e) => false;
		public virtual bool ProcessMouseMove(MouseEventArgs e) => false;
		public virtual bool ProcessMouseUp(MouseEventArgs e) => false;
		public virtual bool ProcessClick(EventArgs e) => false;
		public virtual bool ProcessDoubleClick(EventArgs e) => false;
		public virtual bool ProcessKeyDown(KeyEventArgs e) => false;
		public virtual bool ProcessKeyUp(KeyEventArgs e) => false;
		public virtual bool ProcessDragEnter(DragEventArgs e) => false;
		public virtual bool ProcessDragOver(DragEventArgs e) => false;
		public virtual bool ProcessDragDrop(DragEventArgs e) => false;
		public virtual bool ProcessDragLeave(EventArgs e) => false;
		public virtual object Clone() => MemberwiseClone();
	}

	/// <summary>
	/// Moves the selection with the mouse pressed on it: StartMove when the mouse first moves away
	/// from the press, Move on each step, EndMove on the release, after which the tool stands down;
	/// a press and release in one place neither starts nor ends a move. Each shape moved is
	/// reported to the document's event sink as a change of its Location.
	/// </summary>
	public class NMoveTool : NTool
	{
		private NPointF _last;
		private bool _moving;

		public MoveToolMode Mode { get; set; }
		public bool AllowDuplication { get; set; } = true;

		protected virtual void StartMove() => _last = StartMouseInfo.ScenePoint;

		protected virtual void Move()
		{
			var point = Controller.MouseInfo.ScenePoint;
			foreach (var model in View.Selection.Nodes.OfType<NModel>().Where(m => !m.Protection[AbilitiesMask.Move]))
			{
				var location = model.Location;
				model.Translate(point.X - _last.X, point.Y - _last.Y);
				Document.EventSinkService.OnNodePropertyChanged(new NNodePropertyEventArgs(model, nameof(NModel.Location), location));
			}
			_last = point;
			View.SmartRefresh();
		}

		protected virtual void EndMove(bool commit)
		{
			if (commit && Document != null)
			{
				Document.IsModified = true;
			}
		}

		protected virtual void RequestReadyToActivateCursor(Cursor cursor)
		{
			if (Controller?.View != null)
			{
				Controller.View.Cursor = cursor;
			}
		}

		public override bool ProcessMouseDown(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left || View == null || View.Selection.NodesCount == 0 ||
				!View.Selection.Contains(View.HitTest(Controller.MouseInfo.ScenePoint)))
			{
				return false;
			}
			Activate();
			_moving = false;
			return true;
		}

		public override bool ProcessMouseMove(MouseEventArgs e)
		{
			if (!IsActive)
			{
				if (View != null && View.Selection.Contains(View.HitTest(Controller.MouseInfo.ScenePoint)))
				{
					RequestReadyToActivateCursor(Cursors.SizeAll);
				}
				return false;
			}
			if (!_moving)
			{
				if (Controller.MouseInfo.ScenePoint == StartMouseInfo.ScenePoint)
				{
					return true;
				}
				_moving = true;
				StartMove();
			}
			Move();
			return true;
		}

		public override bool ProcessMouseUp(MouseEventArgs e)
		{
			if (!IsActive)
			{
				return false;
			}
			if (_moving)
			{
				EndMove(true);
			}
			Deactivate();
			return true;
		}
	}

	/// <summary>
	/// Drags the master under the mouse out of a library view: the drop target receives it as a
	/// "Library Data Object".
	/// </summary>
	public class NLibraryMoveTool : NMoveTool
	{
		internal const string LibraryDataFormat = "Library Data Object";

		private NMaster _master;

		public override bool ProcessMouseDown(MouseEventArgs e)
		{
			_master = e.Button == MouseButtons.Left ?
				(Controller.View.HitTestViewContent(Controller.MouseInfo.DevicePoint, 1, null).FirstOrDefault() as NLibraryViewItem)?.Master : null;
			if (_master == null)
			{
				return false;
			}
			Controller.View.Selection.SingleSelect(_master);
			Activate();
			return true;
		}

		public override bool ProcessMouseMove(MouseEventArgs e)
		{
			if (!IsActive || (e.Button & MouseButtons.Left) == 0)
			{
				return false;
			}
			var start = StartMouseInfo.DevicePoint;
			var drag = SystemInformation.DragSize;
			if (Math.Abs(e.X - start.X) < drag.Width && Math.Abs(e.Y - start.Y) < drag.Height)
			{
				return true;
			}
			var master = _master;
			EndMove(true);
			Controller.View.DoDragDrop(new DataObject(LibraryDataFormat, master), DragDropEffects.Copy);
			return true;
		}

		public override bool ProcessMouseUp(MouseEventArgs e)
		{
			if (!IsActive)
			{
				return false;
			}
			EndMove(false);
			return true;
		}

		protected override void EndMove(bool commit)
		{
			_master = null;
			Deactivate();
		}
	}

	/// <summary>
	/// Selects what is clicked (a click on the selection keeps it, to be moved whole), the nodes
	/// inside a dragged region, or the node below the clicked one in its group.
	/// </summary>
	public class NSelectorTool : NTool
	{
		private bool _region;

		protected virtual void ClickSelect()
		{
			var hit = View.HitTest(Controller.MouseInfo.ScenePoint);
			if (hit == null)
			{
				View.Selection.DeselectAll();
			}
			else if (!View.Selection.Contains(hit))
			{
				View.Selection.SingleSelect(hit);
			}
		}

		protected virtual void DrillDownSelect() => ClickSelect();

		/// <summary>
		/// Selects the shapes that lie wholly inside the region from the press to the release.
		/// </summary>
		protected virtual void RegionSelect()
		{
			var from = StartMouseInfo.ScenePoint;
			var to = Controller.MouseInfo.ScenePoint;
			var region = NRectangleF.FromLTRB(Math.Min(from.X, to.X), Math.Min(from.Y, to.Y), Math.Max(from.X, to.X), Math.Max(from.Y, to.Y));
			View.Selection.DeselectAll();
			View.Selection.MultiSelect(new NNodeList(Document.ActiveLayer.Nodes.OfType<NModel>().Where(model => region.Contains(model.Bounds))));
		}

		public override bool ProcessMouseDown(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left || View == null)
			{
				return false;
			}
			ClickSelect();
			_region = View.HitTest(Controller.MouseInfo.ScenePoint) == null;
			return false;
		}

		public override bool ProcessMouseUp(MouseEventArgs e)
		{
			if (_region && e.Button == MouseButtons.Left && View != null && StartMouseInfo.ScenePoint != Controller.MouseInfo.ScenePoint)
			{
				RegionSelect();
			}
			_region = false;
			return false;
		}
	}

	/// <summary>
	/// Nudges the selection with the arrow keys; each shape moved is reported to the document's
	/// event sink as a change of its Location, as the move tool does, and modifies the document.
	/// </summary>
	public class NKeyboardTool : NTool
	{
		private void Nudge(float dx, float dy)
		{
			foreach (var model in View.Selection.Nodes.OfType<NModel>().Where(m => !m.Protection[AbilitiesMask.Move]))
			{
				var location = model.Location;
				model.Translate(dx, dy);
				Document.EventSinkService.OnNodePropertyChanged(new NNodePropertyEventArgs(model, nameof(NModel.Location), location));
				Document.IsModified = true;
			}
			View.SmartRefresh();
		}

		protected virtual void NudgeOrResizeLeft() => Nudge(-1, 0);
		protected virtual void NudgeOrResizeRight() => Nudge(1, 0);
		protected virtual void NudgeOrResizeTop() => Nudge(0, -1);
		protected virtual void NudgeOrResizeBottom() => Nudge(0, 1);

		public override bool IsInputKey(Keys keyData) =>
			keyData == Keys.Left || keyData == Keys.Right || keyData == Keys.Up || keyData == Keys.Down;

		public override bool ProcessKeyDown(KeyEventArgs e)
		{
			if (View == null)
			{
				return false;
			}
			switch (e.KeyCode)
			{
				case Keys.Left:
					NudgeOrResizeLeft();
					return true;
				case Keys.Right:
					NudgeOrResizeRight();
					return true;
				case Keys.Up:
					NudgeOrResizeTop();
					return true;
				case Keys.Down:
					NudgeOrResizeBottom();
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Takes library masters dropped on a drawing view: while they are dragged over it the preview
	/// follows the mouse, and the drop puts copies of the master's nodes where the preview is.
	/// </summary>
	public class NDragDropTargetTool : NTool
	{
		private static NMaster DraggedMaster(IDataObject data) => data?.GetData(NLibraryMoveTool.LibraryDataFormat) as NMaster;

		private static NRectangleF BoundsOf(NMaster master)
		{
			var bounds = master.ChildNodes.OfType<NModel>().Select(m => m.Bounds).ToList();
			return bounds.Count == 0 ? NRectangleF.Empty : bounds.Aggregate(NRectangleF.Union);
		}

		private void ShowPreviewAtMouse()
		{
			var preview = View.PreviewManager.Preview;
			var point = View.DeviceToScene(new NPointF(View.PointToClient(Cursor.Position)));
			var start = preview.StartBounds;
			preview.CurrentBounds = new NRectangleF(point.X - start.Width / 2, point.Y - start.Height / 2, start.Width, start.Height);
			View.Invalidate();
		}

		public override bool ProcessDragEnter(DragEventArgs e)
		{
			var master = DraggedMaster(e.Data);
			if (master == null || View == null || Document == null)
			{
				e.Effect = DragDropEffects.None;
				return false;
			}
			Activate();
			var bounds = BoundsOf(master);
			View.PreviewManager.Preview = new NPreview { StartBounds = bounds, CurrentBounds = bounds };
			ShowPreviewAtMouse();
			e.Effect = DragDropEffects.Copy;
			return true;
		}

		public override bool ProcessDragOver(DragEventArgs e)
		{
			if (!IsActive || View.PreviewManager.Preview == null)
			{
				e.Effect = DragDropEffects.None;
				return false;
			}
			ShowPreviewAtMouse();
			e.Effect = DragDropEffects.Copy;
			return true;
		}

		public override bool ProcessDragDrop(DragEventArgs e)
		{
			var master = DraggedMaster(e.Data);
			var preview = View?.PreviewManager.Preview;
			if (!IsActive || master == null || preview == null)
			{
				EndMove(false);
				return false;
			}
			var nodes = new NNodeList(master.ChildNodes.Select(node => (INNode)node.Clone()));
			var translate = new Batches.NBatchTranslate(Document, nodes).Translate(
				preview.CurrentBounds.X - preview.StartBounds.X, preview.CurrentBounds.Y - preview.StartBounds.Y, false, true);
			var insert = new Batches.NBatchInsert(Document, nodes).Insert(Document.ActiveLayer);
			insert.Combine(translate, true);
			View.ProcessTransactionResult(insert);
			View.Selection.SingleSelect(nodes);
			EndMove(true);
			return true;
		}

		public override bool ProcessDragLeave(EventArgs e)
		{
			if (!IsActive)
			{
				return false;
			}
			EndMove(false);
			return true;
		}

		public override void Abort()
		{
			EndMove(false);
			base.Abort();
		}

		/// <summary>
		/// Ends the drag: the preview goes and the tool stands down.
		/// </summary>
		public void EndMove(bool commit)
		{
			if (View != null)
			{
				View.PreviewManager.Preview = null;
				View.Invalidate();
			}
			Deactivate();
		}
	}

	public class NDrawingDragTool : NTool
	{
	}

	/// <summary>
	/// Scrolls the view while the mouse is dragged from StartMouseEvent to EndMouseEvent.
	/// </summary>
	public class NPanTool : NTool
	{
		private Point _last;

		public MouseEvent StartMouseEvent { get; set; } = MouseEvent.MiddleButtonDown;
		public MouseEvent EndMouseEvent { get; set; } = MouseEvent.MiddleButtonUp;

		private static bool IsMiddle(MouseEventArgs e) => e.Button == MouseButtons.Middle;

		public override bool ProcessMouseDown(MouseEventArgs e)
		{
			if (StartMouseEvent != MouseEvent.MiddleButtonDown || !IsMiddle(e) || Controller?.View == null)
			{
				return false;
			}
			_last = e.Location;
			Activate();
			return true;
		}

		public override bool ProcessMouseMove(MouseEventArgs e)
		{
			if (!IsActive)
			{
				return false;
			}
			var view = Controller.View;
			var offset = view.ScrollOffset;
			var moved = view.DeviceToScene(new NPointF(e.Location)) - view.DeviceToScene(new NPointF(_last));
			view.ScrollOffset = new NPointF(Math.Max(0, offset.X - moved.X), Math.Max(0, offset.Y - moved.Y));
			_last = e.Location;
			view.Invalidate();
			return true;
		}

		public override bool ProcessMouseUp(MouseEventArgs e)
		{
			if (!IsActive || EndMouseEvent != MouseEvent.MiddleButtonUp || !IsMiddle(e))
			{
				return false;
			}
			Deactivate();
			return true;
		}
	}

	/// <summary>
	/// Edits the text of the text shape double clicked in a text box over it: Enter or the focus
	/// leaving the box keeps the text typed, Escape drops it. The change is reported to the
	/// document's event sink as a change of the shape's Text.
	/// </summary>
	public class NInplaceEditTool : NTool
	{
		private NTextShape _shape;
		private NInplaceEditTextBox _editor;

		public override bool ProcessDoubleClick(EventArgs e)
		{
			if (_editor != null || View == null || !CanActivate() ||
				!(View.HitTest(Controller.MouseInfo.ScenePoint) is NTextShape shape) || shape.Protection[AbilitiesMask.InplaceEdit])
			{
				return false;
			}
			Activate();
			_shape = shape;
			_editor = new NInplaceEditTextBox { Text = shape.Text, SceneBounds = shape.Bounds };
			_editor.Transform(View.DocumentWorldToDevice);
			_editor.KeyDown += (sender, args) =>
			{
				if (args.KeyCode == Keys.Enter || args.KeyCode == Keys.Escape)
				{
					args.SuppressKeyPress = true;
					EndEdit(args.KeyCode == Keys.Enter);
				}
			};
			_editor.LostFocus += (sender, args) => EndEdit(true);
			View.Controls.Add(_editor);
			_editor.SelectAll();
			_editor.Focus();
			return true;
		}

		private void EndEdit(bool commit)
		{
			var editor = _editor;
			if (editor == null)
			{
				return;
			}
			_editor = null;
			var text = _shape.Text;
			if (commit && editor.Text != text)
			{
				_shape.Text = editor.Text;
				Document.EventSinkService.OnNodePropertyChanged(new NNodePropertyEventArgs(_shape, nameof(NTextShape.Text), text));
				Document.IsModified = true;
			}
			_shape = null;
			View.Controls.Remove(editor);
			editor.Dispose();
			View.Focus();
			View.SmartRefresh();
			Deactivate();
		}
	}

	/// <summary>
	/// Draws a connector from a port to another port: the preview follows the mouse from the
	/// pressed port, and releasing over a port that passes validation creates the connector.
	/// </summary>
	public class NCreateConnectorTool : NTool
	{
		private NPort _fromPort;
		private NPort _toPort;

		public Keys AbortKey { get; set; } = Keys.Escape;
		public bool SelectNewElement { get; set; } = true;

		/// <summary>
		/// The connector shown while it is drawn: a plain routable connector whose points the
		/// derived tools read when the mouse is released.
		/// </summary>
		public INDiagramElement Preview { get; private set; }

		protected virtual bool ValidateFromPort(NPort port) => port != null && port.Type != NPortType.Inward;
		protected virtual bool ValidateToPort(NPort port) => port != null && port.Type != NPortType.Outward;

		/// <summary>
		/// The ports that the view shows highlighted: the one the connector starts from and the one
		/// it would join if let go.
		/// </summary>
		internal NPort[] HighlightedPorts { get; private set; } = new NPort[0];

		protected virtual void HighlightPorts(NPort port1, NPort port2)
		{
			HighlightedPorts = new[] { port1, port2 }.Where(port => port != null).ToArray();
			View?.SmartRefresh();
		}

		protected virtual INDiagramElement CreateElement(bool preview) => new NRoutableConnector();

		protected NShape GetFromShape() => _fromPort?.Shape;
		protected NShape GetToShape() => _toPort?.Shape;

		private NPort PortAtMouse() =>
			View.HitTestDocument(Controller.MouseInfo.DevicePoint, new Filters.NPortTypeFilter(true, true)).OfType<NPort>().FirstOrDefault();

		public override bool ProcessMouseDown(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left || View == null || IsActive)
			{
				return IsActive;
			}
			var port = PortAtMouse();
			if (!ValidateFromPort(port))
			{
				return false;
			}
			_fromPort = port;
			_toPort = null;
			Activate();
			Preview = new NRoutableConnector { Points = new[] { port.Location, Controller.MouseInfo.ScenePoint } };
			HighlightPorts(_fromPort, null);
			return true;
		}

		public override bool ProcessMouseMove(MouseEventArgs e)
		{
			if (!IsActive)
			{
				return false;
			}
			var port = PortAtMouse();
			_toPort = port != null && port != _fromPort && ValidateToPort(port) ? port : null;
			if (Preview is NPolyPathShape path)
			{
				path.EndPoint = _toPort?.Location ?? Controller.MouseInfo.ScenePoint;
			}
			HighlightPorts(_fromPort, _toPort);
			View.Invalidate();
			return true;
		}

		public override bool ProcessMouseUp(MouseEventArgs e)
		{
			if (!IsActive || e.Button != MouseButtons.Left)
			{
				return false;
			}
			if (_toPort == null)
			{
				return true;
			}
			var element = CreateElement(false);
			if (element is NRoutableConnector connector)
			{
				if (connector.StartPlug.InwardPort == null)
				{
					connector.StartPlug.Connect(_fromPort);
				}
				if (connector.EndPlug.InwardPort == null)
				{
					connector.EndPlug.Connect(_toPort);
				}
			}
			var result = new Batches.NBatchInsert(Document, new NNodeList(new INNode[] { element })).Insert(Document.ActiveLayer);
			View.ProcessTransactionResult(result);
			if (SelectNewElement && result.Succeeded)
			{
				View.Selection.SingleSelect(element);
			}
			Deactivate();
			return true;
		}

		public override bool ProcessKeyDown(KeyEventArgs e)
		{
			if (!IsActive || e.KeyCode != AbortKey)
			{
				return false;
			}
			Abort();
			return true;
		}

		public override void Deactivate()
		{
			Preview = null;
			_fromPort = null;
			_toPort = null;
			HighlightedPorts = new NPort[0];
			View?.Invalidate();
			base.Deactivate();
		}
	}

	/// <summary>
	/// Creates a text shape: the left button pressed starts it, and on its release the shape fills
	/// the rectangle dragged, or takes its default size, 100 by 20 pixels at 100 %, at the point
	/// clicked.
	/// </summary>
	public class NCreateTextTool : NTool
	{
		protected virtual INDiagramElement CreateElement(bool preview)
		{
			var from = StartMouseInfo.ScenePoint;
			var to = Controller.MouseInfo.ScenePoint;
			var unit = View.UnitSize;
			var size = new NSizeF(Math.Abs(to.X - from.X), Math.Abs(to.Y - from.Y));
			return size.Width * unit.Width < 4 && size.Height * unit.Height < 4
				? new NTextShape(string.Empty, new NRectangleF(to, new NSizeF(100 / unit.Width, 20 / unit.Height)))
				: new NTextShape(string.Empty, new NRectangleF(Math.Min(from.X, to.X), Math.Min(from.Y, to.Y), size.Width, size.Height));
		}

		public override bool ProcessMouseDown(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left || Document == null)
			{
				return false;
			}
			Activate();
			return true;
		}

		public override bool ProcessMouseMove(MouseEventArgs e) => IsActive;

		public override bool ProcessMouseUp(MouseEventArgs e)
		{
			if (!IsActive || e.Button != MouseButtons.Left)
			{
				return false;
			}
			Document.ActiveLayer.AddChild(CreateElement(false));
			Deactivate();
			return true;
		}
	}

	public class NContextMenuTool : NTool
	{
		protected virtual INElement DetermineContextMenuElement(INElement element) => element;

		protected virtual void ShowContextMenu()
		{
		}

		public override bool ProcessMouseUp(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right || View == null)
			{
				return false;
			}
			DetermineContextMenuElement(View.HitTest(Controller.MouseInfo.ScenePoint) as INElement);
			ShowContextMenu();
			return true;
		}
	}

	public class NGeometrySegmentsTracker
	{
		public NGeometrySegmentsTracker(NShape shape)
		{
			Shape = shape;
		}

		public NShape Shape { get; }
	}

	public class NTrackersManager
	{
		protected virtual NGeometrySegmentsTracker CreateGeometrySegmentsTracker(NShape shape) => new NGeometrySegmentsTracker(shape);
	}

	public class NInplaceEditTextBox : TextBox
	{
		/// <summary>
		/// The bounds in the scene that Transform puts the box over; while empty, its own bounds.
		/// </summary>
		internal RectangleF SceneBounds { get; set; }

		public void Transform(System.Drawing.Drawing2D.Matrix matrix)
		{
			var bounds = SceneBounds.IsEmpty ? Bounds : SceneBounds;
			var points = new[] { bounds.Location, new PointF(bounds.Right, bounds.Bottom) };
			matrix.TransformPoints(points);
			Bounds = Rectangle.Round(RectangleF.FromLTRB(points[0].X, points[0].Y, points[1].X, points[1].Y));
		}
	}
}

// Stands in for Nevron.Diagram.WinForm's tools: the mouse and keyboard handlers of a drawing
// view (select, move, keyboard nudge, drag and drop target, connector and text creation, pan,
// in-place edit, context menu), with the steps that the parts' own tools override. The view
// gives each enabled tool its events in turn until one handles them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace Nevron.Diagram.WinForm
{
	public class NMouseInfo
	{
		public NPointF ScenePoint { get; internal set; }
		public Point DevicePoint { get; internal set; }
	}

	public class NController
	{
		internal NController(NDrawingView view)
		{
			View = view;
		}

		public NDrawingView View { get; }
		public NMouseInfo MouseInfo { get; } = new NMouseInfo();
		public List<NTool> Tools { get; } = new List<NTool>();
	}

	public abstract class NTool : ICloneable
	{
		private bool _enabled = true;

		public string Name { get; set; }
		public NController Controller { get; internal set; }
		public NDrawingView View => Controller?.View;
		public NDrawingDocument Document => View?.Document;
		public bool IsActive { get; private set; }

		public virtual bool Enabled
		{
			get => _enabled;
			set => _enabled = value;
		}

		public virtual bool CanActivate() => Enabled && View != null;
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
		public virtual object Clone() => MemberwiseClone();
	}

	/// <summary>
	/// Moves the selection with the mouse: StartMove on the press, Move on each step, EndMove on
	/// the release.
	/// </summary>
	public class NMoveTool : NTool
	{
		private NPointF _last;

		protected virtual void StartMove() => _last = Controller.MouseInfo.ScenePoint;

		protected virtual void Move()
		{
			var point = Controller.MouseInfo.ScenePoint;
			foreach (var model in View.Selection.Nodes.OfType<NModel>().Where(m => !m.Protection[AbilitiesMask.Move]))
			{
				model.Translate(point.X - _last.X, point.Y - _last.Y);
			}
			_last = point;
			View.Invalidate();
		}

		protected virtual void EndMove(bool commit)
		{
			Deactivate();
			if (commit && Document != null)
			{
				Document.IsModified = true;
			}
		}

		protected virtual void RequestReadyToActivateCursor(Cursor cursor)
		{
			if (View != null)
			{
				View.Cursor = cursor;
			}
		}

		public override bool ProcessMouseDown(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left || View.Selection.NodesCount == 0)
			{
				return false;
			}
			Activate();
			StartMove();
			return false;
		}

		public override bool ProcessMouseMove(MouseEventArgs e)
		{
			if (!IsActive)
			{
				return false;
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
			EndMove(true);
			return true;
		}
	}

	public class NLibraryMoveTool : NMoveTool
	{
	}

	/// <summary>
	/// Selects what is clicked, the nodes inside a dragged region, or the node below the clicked
	/// one in its group.
	/// </summary>
	public class NSelectorTool : NTool
	{
		protected virtual void ClickSelect()
		{
			var hit = View.HitTest(Controller.MouseInfo.ScenePoint);
			if (hit == null)
			{
				View.Selection.DeselectAll();
			}
			else
			{
				View.Selection.SingleSelect(hit);
			}
		}

		protected virtual void DrillDownSelect() => ClickSelect();

		protected virtual void RegionSelect() => View.Selection.DeselectAll();

		public override bool ProcessMouseDown(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return false;
			}
			ClickSelect();
			return false;
		}
	}

	/// <summary>
	/// Nudges the selection with the arrow keys.
	/// </summary>
	public class NKeyboardTool : NTool
	{
		private void Nudge(float dx, float dy)
		{
			foreach (var model in View.Selection.Nodes.OfType<NModel>().Where(m => !m.Protection[AbilitiesMask.Move]))
			{
				model.Translate(dx, dy);
			}
			View.Invalidate();
		}

		protected virtual void NudgeOrResizeLeft() => Nudge(-1, 0);
		protected virtual void NudgeOrResizeRight() => Nudge(1, 0);
		protected virtual void NudgeOrResizeTop() => Nudge(0, -1);
		protected virtual void NudgeOrResizeBottom() => Nudge(0, 1);

		public override bool IsInputKey(Keys keyData) =>
			keyData == Keys.Left || keyData == Keys.Right || keyData == Keys.Up || keyData == Keys.Down;

		public override bool ProcessKeyDown(KeyEventArgs e)
		{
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

	public class NDragDropTargetTool : NTool
	{
	}

	public class NDrawingDragTool : NTool
	{
	}

	public class NPanTool : NTool
	{
	}

	public class NInplaceEditTool : NTool
	{
	}

	/// <summary>
	/// Creates a connector between two ports that pass validation.
	/// </summary>
	public class NCreateConnectorTool : NTool
	{
		public Keys AbortKey { get; set; } = Keys.Escape;
		public bool SelectNewElement { get; set; } = true;

		protected virtual bool ValidateFromPort(NPort port) => port != null && port.Type != NPortType.Inward;
		protected virtual bool ValidateToPort(NPort port) => port != null && port.Type != NPortType.Outward;

		protected virtual void HighlightPorts(NPort port1, NPort port2) => View?.Invalidate();
	}

	public class NCreateTextTool : NTool
	{
		protected virtual INDiagramElement CreateElement(bool preview) =>
			new NTextShape(string.Empty, new NRectangleF(Controller.MouseInfo.ScenePoint, new NSizeF(100, 20)));

		public override bool ProcessMouseUp(MouseEventArgs e)
		{
			if (!Enabled || e.Button != MouseButtons.Left || Document == null)
			{
				return false;
			}
			Document.ActiveLayer.AddChild(CreateElement(false));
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
			if (e.Button != MouseButtons.Right)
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
		public void Transform(System.Drawing.Drawing2D.Matrix matrix)
		{
			var points = new[] { Location, new Point(Right, Bottom) };
			matrix.TransformPoints(points);
			Bounds = Rectangle.FromLTRB(points[0].X, points[0].Y, points[1].X, points[1].Y);
		}
	}
}

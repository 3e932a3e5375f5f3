// Stands in for Nevron.Diagram.WinForm's views: a control that shows a document's layers
// plainly (page, grid, shapes by their primitives and styles, connectors as lines, the
// selection), keeps the selection and the view's services, and gives its mouse, keyboard and
// drag and drop events to the tools of its controller.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;

namespace Nevron.Diagram
{
	public interface INView : INServiceProvider
	{
		void Refresh();

		void SmartRefresh();
	}
}

namespace Nevron.Diagram.WinForm
{
	public enum AutoStepMode
	{
		AutoStep,
		Fit,
		Manual
	}

	public enum GridStyle
	{
		Lines,
		Dot,
		Hide
	}

	public enum DiagramSelectionMode
	{
		Single,
		Multiple,
		SelectElements
	}

	public class NGrid
	{
		public AutoStepMode CellSizeMode { get; set; }
		public GridStyle GridStyle { get; set; } = GridStyle.Dot;
		public bool Visible { get; set; } = true;
		public NPointF Origin { get; set; }
		public NSizeF CellSize { get; set; } = new NSizeF(10, 10);
		public NSizeF GetUsedCellSize() => CellSize;
	}

	public class NGlobalVisibility
	{
		public bool ShowShadows { get; set; }
		public bool ShowGuidelines { get; set; } = true;
	}

	public class NInteractiveAppearance
	{
		public NFillStyle SelectedTextFillStyle { get; set; } = new NColorFillStyle(SystemColors.Highlight);
	}

	/// <summary>
	/// The cursor a view shows where its document sets none.
	/// </summary>
	public class NInteractivityManager
	{
		public Cursor DefaultCursor { get; set; }
	}

	public class NViewport
	{
		private readonly NView _view;

		internal NViewport(NView view)
		{
			_view = view;
		}

		public NRectangleF Bounds => _view.SceneToDevice.InvertRect(new NRectangleF((RectangleF)_view.ClientRectangle));
	}

	/// <summary>
	/// The selected nodes of a view, the first of them the anchor.
	/// </summary>
	public class NSelection
	{
		private readonly List<INNode> _nodes = new List<INNode>();
		private readonly NView _view;

		internal NSelection(NView view)
		{
			_view = view;
		}

		public event EventHandler SelectionChanged;

		public DiagramSelectionMode Mode { get; set; } = DiagramSelectionMode.Multiple;
		public NNodeList Nodes => new NNodeList(_nodes);
		public int NodesCount => _nodes.Count;
		public INNode AnchorNode => _nodes.FirstOrDefault();

		public void SingleSelect(INNode node)
		{
			_nodes.Clear();
			if (node != null)
			{
				_nodes.Add(node);
			}
			Changed();
		}

		public void SingleSelect(NNodeList nodes)
		{
			_nodes.Clear();
			_nodes.AddRange(Mode == DiagramSelectionMode.Single ? nodes.Take(1) : nodes);
			Changed();
		}

		public void MultiSelect(INNode node)
		{
			if (Mode == DiagramSelectionMode.Single)
			{
				_nodes.Clear();
			}
			if (!_nodes.Contains(node))
			{
				_nodes.Add(node);
			}
			Changed();
		}

		public void MultiSelect(NNodeList nodes)
		{
			foreach (var node in nodes.Where(n => !_nodes.Contains(n)))
			{
				MultiSelect(node);
			}
			Changed();
		}

		public void Deselect(INNode node)
		{
			if (_nodes.Remove(node))
			{
				Changed();
			}
		}

		public void Deselect(NNodeList nodes)
		{
			if (_nodes.RemoveAll(nodes.Contains) > 0)
			{
				Changed();
			}
		}

		public void DeselectAll()
		{
			if (_nodes.Count == 0)
			{
				return;
			}
			_nodes.Clear();
			Changed();
		}

		public bool Contains(INNode node) => _nodes.Contains(node);

		private void Changed()
		{
			SelectionChanged?.Invoke(this, EventArgs.Empty);
			_view.SmartRefresh();
		}
	}

	/// <summary>
	/// The tools of a view; a tool added here works on the view of this collection's controller.
	/// </summary>
	public class NToolCollection : Collection<NTool>
	{
		private readonly NController _controller;

		internal NToolCollection(NController controller)
		{
			_controller = controller;
		}

		protected override void InsertItem(int index, NTool item)
		{
			item.Controller = _controller;
			base.InsertItem(index, item);
		}

		protected override void SetItem(int index, NTool item)
		{
			item.Controller = _controller;
			base.SetItem(index, item);
		}
	}

	public class NMouseInfo
	{
		public NPointF ScenePoint { get; internal set; }
		public NPointF DevicePoint { get; internal set; }
	}

	public class NController
	{
		internal NController(NView view)
		{
			View = view;
			Tools = new NToolCollection(this);
		}

		public NView View { get; }
		public NMouseInfo MouseInfo { get; } = new NMouseInfo();
		internal NMouseInfo PressMouseInfo { get; set; }
		public NToolCollection Tools { get; }
	}

	public class NView : Control, ISupportInitialize, INView
	{
		private static readonly Lazy<SizeF> ScreenDpi = new Lazy<SizeF>(() =>
		{
			using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
			{
				return new SizeF(graphics.DpiX, graphics.DpiY);
			}
		});

		private NDocument _document;
		private int _initCount;
		private bool _lockRefresh;

		public NView()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			AllowDrop = true;
			Selection = new NSelection(this);
			Viewport = new NViewport(this);
			Controller = new NController(this);
		}

		public NController Controller { get; }
		public NSelection Selection { get; }
		public NViewport Viewport { get; }
		public NServiceManager ServiceManager { get; } = new NServiceManager();
		public NInteractivityManager InteractivityManager { get; } = new NInteractivityManager();
		public Color WindowBackColor { get; set; } = SystemColors.AppWorkspace;
		public float ScaleX { get; set; } = 1;
		public float ScaleY { get; set; } = 1;
		public NPointF ScrollOffset { get; set; }

		/// <summary>
		/// The pixels of one unit of the document at the screen's resolution and 100 %.
		/// </summary>
		internal NSizeF UnitSize
		{
			get
			{
				var unit = _document?.MeasurementUnit ?? NGraphicsUnit.Pixel;
				var converter = new NMeasurementUnitConverter(ScreenDpi.Value.Width, ScreenDpi.Value.Height);
				return new NSizeF(converter.ConvertX(unit, NMetricUnit.Pixel, 1), converter.ConvertY(unit, NMetricUnit.Pixel, 1));
			}
		}

		/// <summary>
		/// The document's units to the client's pixels: the screen's pixels of a unit times the
		/// zoom, less the scroll offset, which is in the document's units.
		/// </summary>
		public NMatrix2DF SceneToDevice
		{
			get
			{
				var unit = UnitSize;
				var scaleX = ScaleX * unit.Width;
				var scaleY = ScaleY * unit.Height;
				return new NMatrix2DF(scaleX, 0, 0, scaleY, -ScrollOffset.X * scaleX, -ScrollOffset.Y * scaleY);
			}
		}

		/// <summary>
		/// The stand-in has no scene space apart from the device, so this is the same document to
		/// device transform: its inverse takes a client point to the document.
		/// </summary>
		public NMatrix2DF SceneToWorld => SceneToDevice;

		public Matrix DocumentWorldToDevice => SceneToDevice.ToMatrix();

		public NDocument Document
		{
			get => _document;
			set
			{
				if (_document == value)
				{
					return;
				}
				_document?.ViewList.Remove(this);
				_document = value;
				_document?.ViewList.Add(this);
				Selection.DeselectAll();
				Invalidate();
			}
		}

		/// <summary>
		/// While true the view does not repaint.
		/// </summary>
		public bool LockRefresh
		{
			get => _lockRefresh;
			set
			{
				_lockRefresh = value;
				if (!value)
				{
					Invalidate();
				}
			}
		}

		public INService GetServiceOfType(Type type) => ServiceManager.GetServiceOfType(type);

		public void BeginInit() => _initCount++;

		public void EndInit()
		{
			if (_initCount > 0 && --_initCount == 0)
			{
				Invalidate();
			}
		}

		public void SmartRefresh()
		{
			if (_initCount == 0 && !_lockRefresh)
			{
				Invalidate();
			}
		}

		public NPointF DeviceToScene(NPointF point) => SceneToDevice.InvertPoint(point);

		/// <summary>
		/// Puts the tool in place of the tool of that name, or adds it when there is none.
		/// </summary>
		public void ReplaceTool(string name, NTool tool, bool enabled)
		{
			tool.Name = name;
			tool.Enabled = enabled;
			var index = Controller.Tools.ToList().FindIndex(t => t.Name == name);
			if (index < 0)
			{
				Controller.Tools.Add(tool);
			}
			else
			{
				Controller.Tools[index] = tool;
			}
		}

		/// <summary>
		/// The view's own menu for the element. The stand-in view has no standard diagram commands,
		/// so it builds none and leaves the menu to its tools.
		/// </summary>
		public NContextMenu BuildContextMenu(INElement element) => null;

		/// <summary>
		/// The nodes of the view's content at the point, the topmost first; depth 1 takes the
		/// nodes of the layers only, -1 any node below them.
		/// </summary>
		public virtual NNodeList HitTestViewContent(NPointF devicePoint, int depth, INFilter filter) =>
			HitTestScene(DeviceToScene(devicePoint), depth, filter);

		/// <summary>
		/// A node is hit within a few pixels of it at 100 %, a port also along its pin, the line of
		/// its shape that ends at it.
		/// </summary>
		protected NNodeList HitTestScene(NPointF point, int depth, INFilter filter)
		{
			var hits = new NNodeList();
			if (_document != null)
			{
				var unit = UnitSize;
				var pixel = new NSizeF(1 / unit.Width, 1 / unit.Height);
				foreach (var layer in _document.ChildNodes.Reverse())
				{
					HitTest(layer, point, pixel, depth, filter, hits);
				}
			}
			return hits;
		}

		private static void HitTest(NNode parent, NPointF point, NSizeF pixel, int depth, INFilter filter, NNodeList hits)
		{
			foreach (var node in parent.ChildNodes.Reverse())
			{
				if (node is NModel hidden && !hidden.Visible)
				{
					continue;
				}
				if (depth != 1)
				{
					HitTest(node, point, pixel, depth - 1, filter, hits);
				}
				if (Contains(node, point, pixel) && (filter == null || filter.Filter(node)))
				{
					hits.Add(node);
				}
			}
		}

		internal static bool Contains(NNode node, NPointF point, NSizeF pixel)
		{
			switch (node)
			{
				case NPort port when port.Shape?.Primitives.ChildNodes.OfType<NLinePath>().Any(pin =>
						(pin.StartPoint == port.Location || pin.EndPoint == port.Location) && IsNear(new[] { pin.StartPoint, pin.EndPoint }, point, pixel)) == true:
					return true;
				case NShapePoint shapePoint:
					return Math.Abs(shapePoint.Location.X - point.X) <= 4 * pixel.Width && Math.Abs(shapePoint.Location.Y - point.Y) <= 4 * pixel.Height;
				case NPolyPathShape path when path.Visible:
					return IsNear(path.Points, point, pixel);
				case NModel model when model.Visible:
					var bounds = model.Bounds;
					bounds.Inflate(3 * pixel.Width, 3 * pixel.Height);
					return bounds.Contains(point);
				default:
					return false;
			}
		}

		/// <summary>
		/// Whether the point lies within a few pixels at 100 % of a segment between the points.
		/// </summary>
		private static bool IsNear(NPointF[] points, NPointF point, NSizeF pixel)
		{
			for (var i = 1; i < points.Length; i++)
			{
				var from = points[i - 1];
				var dx = points[i].X - from.X;
				var dy = points[i].Y - from.Y;
				var length = dx * dx + dy * dy;
				var along = length == 0 ? 0 : Math.Max(0, Math.Min(1, ((point.X - from.X) * dx + (point.Y - from.Y) * dy) / length));
				if (Math.Abs(from.X + along * dx - point.X) <= 3 * pixel.Width && Math.Abs(from.Y + along * dy - point.Y) <= 3 * pixel.Height)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Gives the event to the enabled tools in turn; true when one of them handled it.
		/// </summary>
		protected bool ToTools(Func<NTool, bool> process) =>
			Controller.Tools.ToList().Any(tool => tool.Enabled && process(tool));

		private void Track(MouseEventArgs e)
		{
			Controller.MouseInfo.DevicePoint = new NPointF(e.Location);
			Controller.MouseInfo.ScenePoint = DeviceToScene(new NPointF(e.Location));
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			Track(e);
			Controller.PressMouseInfo = new NMouseInfo
			{
				DevicePoint = Controller.MouseInfo.DevicePoint,
				ScenePoint = Controller.MouseInfo.ScenePoint
			};
			OnContentMouseDown(e);
			if (!ToTools(tool => tool.ProcessMouseDown(e)))
			{
				OnUnhandledMouseDown(e);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Track(e);
			Cursor = InteractivityManager.DefaultCursor ?? _document?.Style?.InteractivityStyle?.Cursor.Cursor ?? Cursors.Default;
			if (!ToTools(tool => tool.ProcessMouseMove(e)))
			{
				OnUnhandledMouseMove(e);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			// A context menu that a tool shows gets the mouse.
			Capture = false;
			Track(e);
			if (!ToTools(tool => tool.ProcessMouseUp(e)))
			{
				OnUnhandledMouseUp(e);
			}
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			ToTools(tool => tool.ProcessClick(e));
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			ToTools(tool => tool.ProcessDoubleClick(e));
		}

		protected override bool IsInputKey(Keys keyData) =>
			Controller.Tools.Any(tool => tool.Enabled && tool.IsInputKey(keyData)) || base.IsInputKey(keyData);

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			e.Handled = ToTools(tool => tool.ProcessKeyDown(e));
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			e.Handled = ToTools(tool => tool.ProcessKeyUp(e));
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
			base.OnDragEnter(e);
			ToTools(tool => tool.ProcessDragEnter(e));
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);
			ToTools(tool => tool.ProcessDragOver(e));
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop(e);
			ToTools(tool => tool.ProcessDragDrop(e));
		}

		protected override void OnDragLeave(EventArgs e)
		{
			base.OnDragLeave(e);
			ToTools(tool => tool.ProcessDragLeave(e));
		}

		/// <summary>
		/// A control taken off the view, such as an in-place editor, leaves the whole view to be
		/// drawn again, with what its edit changed beside it.
		/// </summary>
		protected override void OnControlRemoved(ControlEventArgs e)
		{
			base.OnControlRemoved(e);
			SmartRefresh();
		}

		protected virtual void OnContentMouseDown(MouseEventArgs e)
		{
		}

		protected virtual void OnUnhandledMouseDown(MouseEventArgs e)
		{
		}

		protected virtual void OnUnhandledMouseMove(MouseEventArgs e)
		{
		}

		protected virtual void OnUnhandledMouseUp(MouseEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (_initCount > 0 || _lockRefresh)
			{
				return;
			}
			e.Graphics.Clear(WindowBackColor);
			if (_document == null)
			{
				return;
			}
			var state = e.Graphics.Save();
			e.Graphics.Transform = DocumentWorldToDevice;
			PaintDocument(e.Graphics);
			e.Graphics.Restore(state);
		}

		protected virtual void PaintDocument(Graphics graphics)
		{
			foreach (var node in _document.ChildNodes)
			{
				NPainter.Paint(graphics, SceneToDevice, 1 / UnitSize.Width, node, Selection);
			}
		}
	}
}

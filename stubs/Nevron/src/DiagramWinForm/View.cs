// Stands in for Nevron.Diagram.WinForm's views: a control that shows a document's layers
// plainly (page, grid, shapes by their primitives and styles, connectors as lines, the
// selection) and keeps the selection.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace Nevron.Diagram.WinForm
{
	public enum AutoStepMode
	{
		Auto,
		Fit,
		Manual
	}

	public enum GridStyle
	{
		Lines,
		Dots,
		Hide
	}

	public enum SelectionMode
	{
		Single,
		Multiple
	}

	public class NGrid
	{
		public AutoStepMode CellSizeMode { get; set; }
		public GridStyle GridStyle { get; set; } = GridStyle.Dots;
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

	public class NViewport
	{
		private readonly NView _view;

		internal NViewport(NView view)
		{
			_view = view;
		}

		public NRectangleF Bounds => _view.SceneToDevice.InvertRect(new NRectangleF(_view.ClientRectangle));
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

		public SelectionMode Mode { get; set; } = SelectionMode.Multiple;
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
			_nodes.AddRange(nodes);
			Changed();
		}

		public void MultiSelect(INNode node)
		{
			if (Mode == SelectionMode.Single)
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
				_nodes.Add(node);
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
			_view.Invalidate();
		}
	}

	public class NView : Control, ISupportInitialize, INServiceProvider
	{
		private NDocument _document;
		private int _initCount;

		public NView()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			Selection = new NSelection(this);
			Viewport = new NViewport(this);
		}

		public NSelection Selection { get; }
		public NViewport Viewport { get; }
		public List<object> Services { get; } = new List<object>();
		public Color WindowBackColor { get; set; } = SystemColors.AppWorkspace;
		public float ScaleX { get; set; } = 1;
		public float ScaleY { get; set; } = 1;
		public NPointF ScrollOffset { get; set; }

		public NMatrix2DF SceneToDevice => new NMatrix2DF(ScaleX, 0, 0, ScaleY, -ScrollOffset.X * ScaleX, -ScrollOffset.Y * ScaleY);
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

		public object GetServiceOfType(Type type) => Services.FirstOrDefault(type.IsInstanceOfType);

		public void BeginInit() => _initCount++;

		public void EndInit()
		{
			if (_initCount > 0 && --_initCount == 0)
			{
				Invalidate();
			}
		}

		public NPointF DeviceToScene(Point point) =>
			new NPointF(point.X / ScaleX + ScrollOffset.X, point.Y / ScaleY + ScrollOffset.Y);

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (_initCount > 0)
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
				NPainter.Paint(graphics, node, Selection);
			}
		}
	}
}

// Stands in for Nevron.Diagram's document model: elements and their composites, layers,
// shapes with primitives, ports and labels, connectors with plugs, masters, styles and
// abilities. Coordinates are scene coordinates of the document.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;

namespace Nevron.Diagram
{
	[Flags]
	public enum AbilitiesMask
	{
		None = 0,
		Select = 1,
		Move = 2,
		MoveX = 4,
		MoveY = 8,
		MoveInside = 16,
		ChangeSize = 32,
		Rotate = 64,
		Delete = 128,
		Copy = 256,
		Export = 512,
		InplaceEdit = 1024,
		ChangeStartPoint = 2048,
		ChangeEndPoint = 4096,
		StartPick = 8192,
		// The user can only select the node; the program can still delete it in a batch (the value
		// shapes of the simulation are removed so when it ends).
		SelectOnly = Move | MoveX | MoveY | MoveInside | ChangeSize | Rotate | InplaceEdit | ChangeStartPoint | ChangeEndPoint
	}

	public enum RouteObstacleType
	{
		None,
		Bounds,
		Element,
		Connectors,
		InputDoor
	}

	public enum ResizeInAggregate
	{
		Resize,
		RepositionOnly
	}

	/// <summary>
	/// The abilities of an element that are protected from the user.
	/// </summary>
	[Serializable]
	public struct NAbilities
	{
		public static readonly NAbilities None = new NAbilities(AbilitiesMask.None);

		public NAbilities(AbilitiesMask mask)
		{
			Mask = mask;
		}

		public AbilitiesMask Mask { get; set; }
		public bool this[AbilitiesMask ability] => (Mask & ability) == ability;
		public bool Copy => this[AbilitiesMask.Copy];
	}

	[Serializable]
	public struct NMargins
	{
		public NMargins(float all)
		{
			Left = Top = Right = Bottom = all;
		}

		public NMargins(float left, float right, float top, float bottom)
		{
			Left = left;
			Right = right;
			Top = top;
			Bottom = bottom;
		}

		public float Left { get; set; }
		public float Top { get; set; }
		public float Right { get; set; }
		public float Bottom { get; set; }
	}

	public interface INDiagramElement : INElement
	{
	}

	public interface INStyleable
	{
	}

	[Serializable]
	public abstract class NDiagramNode : NNode
	{
		public NDocument Document => RootNode as NDocument;
	}

	[Serializable]
	public abstract class NDiagramElement : NDiagramNode, INDiagramElement
	{
		public NDrawingDocument Drawing => RootNode as NDrawingDocument;

		public virtual void Translate(float dx, float dy)
		{
			foreach (var child in ChildNodes.OfType<NDiagramElement>())
			{
				child.Translate(dx, dy);
			}
		}
	}

	/// <summary>
	/// An element that holds child nodes in order; inserting and removing them is reported to the
	/// document's event sink.
	/// </summary>
	[Serializable]
	public class NDiagramElementComposite : NDiagramElement, INNodeContainer
	{
		private readonly List<NNode> _children = new List<NNode>();

		public override IEnumerable<NNode> ChildNodes => _children;
		public NNodeList Nodes => new NNodeList(_children);

		public NNodeList Children(INFilter filter) => new NNodeList(filter == null ? _children : _children.Where(filter.Filter));
		public int ChildrenCount(INFilter filter) => filter == null ? _children.Count : _children.Count(filter.Filter);
		public int ChildrenCount() => ChildrenCount(null);
		public INNode GetChildAt(int index) => _children[index];
		public INNode GetChildByName(string name) => _children.FirstOrDefault(child => child.Name == name);
		public INNode GetChildFromUniqueId(Guid id) => Descendants().FirstOrDefault(node => node.UniqueId == id);
		public int IndexOfChild(INNode node) => _children.IndexOf(node as NNode);

		public virtual bool AddChild(INNode node) => InsertChild(_children.Count, node);

		public virtual bool InsertChild(int index, INNode node) => InsertChild(index, node, true);

		/// <summary>
		/// Inserts the node; a part that a node makes for itself (the label of a shape's first text) is not
		/// announced to the document, as it is no edit of it.
		/// </summary>
		internal bool InsertChild(int index, INNode node, bool announce)
		{
			var child = (NNode)node;
			if (child.ParentNode is NDiagramElementComposite oldParent)
			{
				oldParent.RemoveChild(child);
			}
			_children.Insert(Math.Min(index, _children.Count), child);
			child.ParentNode = this;
			if (announce)
			{
				(RootNode as NDocument)?.OnChildInserted(this, child);
			}
			return true;
		}

		public virtual bool RemoveChild(INNode node)
		{
			var child = node as NNode;
			if (child == null || !_children.Contains(child))
			{
				return false;
			}
			var document = RootNode as NDocument;
			if (document != null && !document.OnChildRemoving(this, child))
			{
				return false;
			}
			var index = _children.IndexOf(child);
			_children.RemoveAt(index);
			child.ParentNode = null;
			document?.OnChildRemoved(this, child, index);
			if (this is NLayer && child is NShape shape)
			{
				LetGoOfPorts(document, shape);
			}
			return true;
		}

		/// <summary>
		/// A shape taken out of its layer lets go of the ports that its plugs were in; a rolled back
		/// transaction plugs them in again.
		/// </summary>
		private static void LetGoOfPorts(NDocument document, NShape shape)
		{
			foreach (var plug in shape.Plugs.ChildNodes.OfType<NPlug>().Where(plug => plug.InwardPort != null))
			{
				var port = plug.InwardPort;
				plug.Disconnect();
				document?.OnTransactionUndo(() => plug.Connect(port));
			}
		}

		public void RemoveAllChildren()
		{
			foreach (var child in _children.ToList())
			{
				RemoveChild(child);
			}
		}

		internal void MoveChild(NNode child, int index)
		{
			_children.Remove(child);
			_children.Insert(Math.Max(0, Math.Min(index, _children.Count)), child);
		}

		[OnDeserialized]
		private void RestoreParents(StreamingContext context)
		{
			foreach (var child in _children)
			{
				child.ParentNode = this;
			}
		}
	}

	/// <summary>
	/// The composite that a shape keeps its primitives, ports, labels or plugs in.
	/// </summary>
	[Serializable]
	public class NDiagramElementCollection : NDiagramElementComposite, System.Collections.IEnumerable
	{
		public System.Collections.IEnumerator GetEnumerator() => ChildNodes.GetEnumerator();
	}

	[Serializable]
	public class NStyle : NAttribute
	{
		public NStrokeStyle StrokeStyle { get; set; }
		public NFillStyle FillStyle { get; set; }
		public NTextStyle TextStyle { get; set; }
		public NInteractivityStyle InteractivityStyle { get; set; }

		public static void SetStrokeStyle(NStyleableElement element, NStrokeStyle strokeStyle)
		{
			if (element.Style == null)
			{
				element.Style = new NStyle();
			}
			element.Style.StrokeStyle = strokeStyle;
		}

	}

	[Serializable]
	public class NInteractivityStyle
	{
		public NInteractivityStyle()
		{
		}

		public NInteractivityStyle(string tooltip)
		{
			Tooltip = tooltip;
		}

		public NInteractivityStyle(string tooltip, CursorType cursorType) : this(tooltip)
		{
			Cursor.Type = cursorType;
		}

		public string Tooltip { get; set; }
		public NCursorAttribute Cursor { get; set; } = new NCursorAttribute();
	}

	/// <summary>
	/// An element with a style; what it does not set is taken from the elements above it.
	/// </summary>
	[Serializable]
	public abstract class NStyleableElement : NDiagramElementComposite, INStyleable
	{
		private NStyle _style;

		/// <summary>
		/// The element's own style, made empty on first use.
		/// </summary>
		public NStyle Style
		{
			get => _style ??= new NStyle();
			set => _style = value;
		}

		public string StyleSheetName { get; set; }

		public NStyle ComposeStyle()
		{
			var composed = new NStyle();
			for (INNode node = this; node != null; node = node.ParentNode)
			{
				var style = (node as NStyleableElement)?.Style;
				if (style == null)
				{
					continue;
				}
				composed.StrokeStyle = composed.StrokeStyle ?? style.StrokeStyle;
				composed.FillStyle = composed.FillStyle ?? style.FillStyle;
				composed.TextStyle = composed.TextStyle ?? style.TextStyle;
				composed.InteractivityStyle = composed.InteractivityStyle ?? style.InteractivityStyle;
			}
			return composed;
		}
	}

	[Serializable]
	public abstract class NTransformableElement : NStyleableElement
	{
		/// <summary>
		/// The transform from the element's own coordinates to the document's. The stand-in keeps
		/// every element in document coordinates, so it is the identity.
		/// </summary>
		public NMatrix2DF WorldTransform => new NMatrix2DF();
	}

	[Serializable]
	public abstract class NModel : NTransformableElement
	{
		private NRectangleF _bounds;

		public NAbilities Protection { get; set; }
		public ResizeInAggregate ResizeInAggregate { get; set; }

		/// <summary>
		/// A hidden element is neither painted nor hit.
		/// </summary>
		public bool Visible { get; set; } = true;

		public virtual NRectangleF Bounds
		{
			get => _bounds;
			set => _bounds = value;
		}

		public NRectangleF ModelBounds => Bounds;

		public NPointF Location
		{
			get => Bounds.Location;
			set => Translate(value.X - Bounds.X, value.Y - Bounds.Y);
		}

		public NPointF Center
		{
			get => Bounds.Center;
			set => Translate(value.X - Bounds.Center.X, value.Y - Bounds.Center.Y);
		}

		public float Width
		{
			get => Bounds.Width;
			set => Bounds = new NRectangleF(Bounds.X, Bounds.Y, value, Bounds.Height);
		}

		public float Height
		{
			get => Bounds.Height;
			set => Bounds = new NRectangleF(Bounds.X, Bounds.Y, Bounds.Width, value);
		}

		public override void Translate(float dx, float dy)
		{
			_bounds.Offset(dx, dy);
			base.Translate(dx, dy);
		}

		/// <summary>
		/// Paints the element and what it holds.
		/// </summary>
		public virtual void Paint(NPaintContext context) => Nevron.Diagram.WinForm.NPainter.PaintDefault(context, this);

		/// <summary>
		/// Called when a mouse button is pressed over the element in a view.
		/// </summary>
		public virtual void OnMouseDown(NMouseEventArgs e)
		{
		}

		/// <summary>
		/// Applies a transform to the element's bounds and the elements it holds.
		/// </summary>
		public virtual void FastTransform(NMatrix2DF matrix)
		{
			_bounds = matrix.TransformBounds(_bounds);
			foreach (var child in ChildNodes.OfType<NModel>())
			{
				child.FastTransform(matrix);
			}
		}
	}
}

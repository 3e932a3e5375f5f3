// Stands in for Nevron.Diagram's shapes and primitives: paths, text, ports, plugs, connectors,
// layers and masters.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace Nevron.Diagram
{
	[Serializable]
	public abstract class NPrimitiveModel : NModel
	{
	}

	[Serializable]
	public class NLinePath : NPrimitiveModel
	{
		public NLinePath()
		{
		}

		public NLinePath(NPointF startPoint, NPointF endPoint)
		{
			StartPoint = startPoint;
			EndPoint = endPoint;
		}

		public NLinePath(float startPointX, float startPointY, float endPointX, float endPointY)
			: this(new NPointF(startPointX, startPointY), new NPointF(endPointX, endPointY))
		{
		}

		public NPointF StartPoint { get; set; }
		public NPointF EndPoint { get; set; }
		public new NPointF Center => new NPointF((StartPoint.X + EndPoint.X) / 2, (StartPoint.Y + EndPoint.Y) / 2);

		public override NRectangleF Bounds
		{
			get => NRectangleF.FromLTRB(Math.Min(StartPoint.X, EndPoint.X), Math.Min(StartPoint.Y, EndPoint.Y),
				Math.Max(StartPoint.X, EndPoint.X), Math.Max(StartPoint.Y, EndPoint.Y));
			set
			{
				var old = Bounds;
				StartPoint = Scale(StartPoint, old, value);
				EndPoint = Scale(EndPoint, old, value);
			}
		}

		public override void Translate(float dx, float dy)
		{
			StartPoint += new NPointF(dx, dy);
			EndPoint += new NPointF(dx, dy);
		}

		public override void FastTransform(NMatrix2DF matrix)
		{
			StartPoint = matrix.TransformPoint(StartPoint);
			EndPoint = matrix.TransformPoint(EndPoint);
		}

		internal static NPointF Scale(NPointF p, NRectangleF from, NRectangleF to) => new NPointF(
			to.X + (from.Width == 0 ? 0 : (p.X - from.X) * to.Width / from.Width),
			to.Y + (from.Height == 0 ? 0 : (p.Y - from.Y) * to.Height / from.Height));
	}

	[Serializable]
	public class NRectanglePath : NPrimitiveModel
	{
		public NRectanglePath()
		{
		}

		public NRectanglePath(NPointF location, NSizeF size)
		{
			Bounds = new NRectangleF(location, size);
		}

		public NRectanglePath(float x, float y, float width, float height)
		{
			Bounds = new NRectangleF(x, y, width, height);
		}
	}

	[Serializable]
	public class NEllipsePath : NPrimitiveModel
	{
		public NEllipsePath(NPointF center, NSizeF size)
		{
			Bounds = new NRectangleF(center.X - size.Width / 2, center.Y - size.Height / 2, size.Width, size.Height);
		}
	}

	/// <summary>
	/// A path through points; its bounds are those of the points.
	/// </summary>
	[Serializable]
	public class NPolygonPath : NPrimitiveModel
	{
		public NPolygonPath(NPointF[] points)
		{
			Points = points;
		}

		public NPointF[] Points { get; set; }

		public override NRectangleF Bounds
		{
			get => Points == null || Points.Length == 0 ? NRectangleF.Empty : NRectangleF.FromLTRB(
				Points.Min(p => p.X), Points.Min(p => p.Y), Points.Max(p => p.X), Points.Max(p => p.Y));
			set
			{
				var old = Bounds;
				Points = Points?.Select(p => NLinePath.Scale(p, old, value)).ToArray();
			}
		}

		public override void Translate(float dx, float dy)
		{
			Points = Points?.Select(p => p + new NPointF(dx, dy)).ToArray();
		}

		public override void FastTransform(NMatrix2DF matrix)
		{
			Points = Points?.Select(matrix.TransformPoint).ToArray();
		}
	}

	public enum PathType
	{
		ClosedFigure
	}

	/// <summary>
	/// A path of points with their GDI+ point types.
	/// </summary>
	[Serializable]
	public class NCustomPath : NPolygonPath
	{
		public NCustomPath(NPointF[] points, byte[] pointTypes) : base(points)
		{
			lIl1II111I = pointTypes;
		}

		public NCustomPath(NPointF[] points, byte[] pointTypes, PathType type) : this(points, pointTypes)
		{
			Type = type;
		}

		public PathType Type { get; set; }

		public byte[] lIl1II111I { get; set; }
	}

	[Serializable]
	public class NTextPrimitive : NPrimitiveModel
	{
		public NTextPrimitive()
		{
		}

		public NTextPrimitive(string text, NRectangleF bounds)
		{
			_text = text;
			Bounds = bounds;
		}

		public NTextPrimitive(string text, float x, float y, float width, float height) : this(text, new NRectangleF(x, y, width, height))
		{
		}

		private string _text;

		/// <summary>
		/// The text; set while the in-place editor is open, it is kept over the text typed there.
		/// </summary>
		public virtual string Text
		{
			get => _text;
			set
			{
				_text = value;
				_editor = null;
			}
		}

		[NonSerialized]
		private TextBox _editor;

		/// <summary>
		/// A text box over the primitive to edit its text in place; Escape drops the text typed and
		/// leaves the box.
		/// </summary>
		public Control CreateInplaceEditControl(NPointF location)
		{
			var editor = _editor = new WinForm.NInplaceEditTextBox
			{
				Multiline = true,
				Text = Text,
				BorderStyle = BorderStyle.FixedSingle,
				SceneBounds = Bounds
			};
			editor.KeyDown += (sender, args) =>
			{
				if (args.KeyCode == Keys.Escape)
				{
					args.SuppressKeyPress = true;
					editor.Text = Text;
					editor.Parent?.Focus();
				}
			};
			return editor;
		}

		public void OnStartInplaceEdit()
		{
			_editor?.SelectAll();
		}

		/// <summary>
		/// Takes the text typed; a change is reported to the document's event sink as a change of
		/// the primitive's Text.
		/// </summary>
		public void OnEndInplaceEdit()
		{
			if (_editor == null)
			{
				return;
			}
			var text = Text;
			Text = _editor.Text;
			if (Text != text && Document != null)
			{
				Document.EventSinkService.OnNodePropertyChanged(new NNodePropertyEventArgs(this, nameof(Text), text));
				Document.IsModified = true;
			}
		}
	}

	[Serializable]
	public class NShapePoint : NDiagramElement
	{
		public NPointF Location { get; set; }

		public override void Translate(float dx, float dy)
		{
			Location += new NPointF(dx, dy);
		}
	}

	public enum NPortType
	{
		Inward,
		Outward,
		InwardAndOutward
	}

	[Serializable]
	public abstract class NPort : NShapePoint
	{
		public NPortType Type { get; set; } = NPortType.InwardAndOutward;

		/// <summary>
		/// The plugs connected to this port.
		/// </summary>
		public NNodeList Plugs { get; } = new NNodeList();

		public NShape Shape => (ParentNode as NPortCollection)?.ParentNode as NShape;

		public override void Translate(float dx, float dy)
		{
			base.Translate(dx, dy);
			foreach (var plug in Plugs.OfType<NPlug>())
			{
				plug.Location = Location;
			}
		}
	}

	[Serializable]
	public class NPointPort : NPort
	{
		public NPointPort()
		{
		}

		public NPointPort(NPointF location)
		{
			Location = location;
		}
	}

	[Serializable]
	public class NConnectionPoint : NShapePoint
	{
		public NPort InwardPort { get; private set; }

		public bool Connect(NPort port)
		{
			Disconnect();
			InwardPort = port;
			if (port != null)
			{
				port.Plugs.Add(this);
				Location = port.Location;
			}
			return port != null;
		}

		public void Disconnect()
		{
			InwardPort?.Plugs.Remove(this);
			InwardPort = null;
		}
	}

	[Serializable]
	public class NPlug : NConnectionPoint
	{
	}

	[Serializable]
	public class NPortCollection : NDiagramElementCollection
	{
		public NPort DefaultInwardPort => Nodes.OfType<NPort>().FirstOrDefault(p => p.Type != NPortType.Outward) ?? Nodes.OfType<NPort>().FirstOrDefault();
		public int Count => ChildrenCount(null);
	}

	[Serializable]
	public class NPrimitiveCollection : NDiagramElementCollection
	{
	}

	[Flags]
	public enum ShapeElementsMask
	{
		Labels = 1
	}

	[Serializable]
	public class NLabelCollection : NDiagramElementCollection
	{
	}

	[Serializable]
	public class NPlugCollection : NDiagramElementCollection
	{
		public int Count => ChildrenCount(null);
	}

	/// <summary>
	/// A shape: its primitives draw it, its ports take connectors, its labels show text.
	/// </summary>
	[Serializable]
	public class NShape : NModel
	{
		public NShape()
		{
			AddChild(Primitives = new NPrimitiveCollection());
			AddChild(Ports = new NPortCollection());
			AddChild(Labels = new NLabelCollection());
			AddChild(Plugs = new NPlugCollection());
		}

		public NPrimitiveCollection Primitives { get; }
		public NPortCollection Ports { get; }
		public NLabelCollection Labels { get; }
		public NPlugCollection Plugs { get; }

		/// <summary>
		/// Makes the element collections of the mask. A shape of the stand-in holds all of them
		/// from its creation, so there is nothing left to make.
		/// </summary>
		protected void CreateShapeElements(ShapeElementsMask mask)
		{
		}
		public RouteObstacleType RouteObstacleType { get; set; } = RouteObstacleType.Bounds;

		public virtual string Text
		{
			get => Labels.Nodes.OfType<NTextPrimitive>().FirstOrDefault()?.Text ?? Primitives.Nodes.OfType<NTextPrimitive>().FirstOrDefault()?.Text;
			set
			{
				var text = Labels.Nodes.OfType<NTextPrimitive>().FirstOrDefault() ?? Primitives.Nodes.OfType<NTextPrimitive>().FirstOrDefault();
				if (text == null)
				{
					Labels.InsertChild(Labels.ChildrenCount(), text = new NTextPrimitive(value, Bounds), false);
				}
				text.Text = value;
			}
		}

		/// <summary>
		/// The shape's place among its siblings, the last one drawn on top.
		/// </summary>
		public int ZOrder => (ParentNode as NDiagramElementComposite)?.IndexOfChild(this) ?? -1;

		public override NRectangleF Bounds
		{
			get
			{
				var own = base.Bounds;
				var models = Primitives.Nodes.OfType<NModel>().Select(m => m.Bounds).Where(b => !b.IsEmpty).ToList();
				return !own.IsEmpty || models.Count == 0 ? own : models.Aggregate(NRectangleF.Union);
			}
			set => base.Bounds = value;
		}

		/// <summary>
		/// The ports of the clone hold only the plugs cloned with them: the lines of the shape that
		/// stay behind are not connected to the clone.
		/// </summary>
		public override object Clone()
		{
			var clone = (NShape)base.Clone();
			foreach (var port in clone.Descendants().OfType<NPort>())
			{
				foreach (var plug in port.Plugs.OfType<NNode>().Where(plug => plug.RootNode != clone).ToList())
				{
					port.Plugs.Remove(plug);
				}
			}
			return clone;
		}
	}

	[Serializable]
	public class NTextShape : NShape
	{
		public NTextShape()
		{
		}

		public NTextShape(NTextPrimitive primitive)
		{
			Primitives.AddChild(primitive);
			Bounds = primitive.Bounds;
		}

		public NTextShape(string text, NRectangleF bounds) : this(new NTextPrimitive(text, bounds))
		{
		}

		public NTextPrimitive Primitive => Primitives.Nodes.OfType<NTextPrimitive>().FirstOrDefault();

		public override string Text
		{
			get => Primitive?.Text;
			set
			{
				if (Primitive == null)
				{
					Primitives.AddChild(new NTextPrimitive(value, Bounds));
				}
				Primitive.Text = value;
			}
		}
	}

	[Serializable]
	public class NRectangleShape : NShape
	{
		public NRectangleShape()
		{
		}

		public NRectangleShape(NRectangleF bounds)
		{
			Primitives.AddChild(new NRectanglePath(bounds.Location, bounds.Size));
			Bounds = bounds;
		}
	}

	/// <summary>
	/// A shape drawn as a line through its points.
	/// </summary>
	[Serializable]
	public class NPolyPathShape : NShape
	{
		private List<NPointF> _points = new List<NPointF>();

		public virtual NPointF[] Points
		{
			get => _points.ToArray();
			set => _points = value?.ToList() ?? new List<NPointF>();
		}

		public NPointF StartPoint
		{
			get => Points.FirstOrDefault();
			set => SetPoint(0, value);
		}

		public NPointF EndPoint
		{
			get => Points.LastOrDefault();
			set => SetPoint(Points.Length - 1, value);
		}

		/// <summary>
		/// The length of the line through the points.
		/// </summary>
		public float Length
		{
			get
			{
				var points = Points;
				var length = 0.0;
				for (var i = 1; i < points.Length; i++)
				{
					var dx = points[i].X - points[i - 1].X;
					var dy = points[i].Y - points[i - 1].Y;
					length += Math.Sqrt(dx * dx + dy * dy);
				}
				return (float)length;
			}
		}

		public void AddPoint(NPointF point) => Points = Points.Concat(new[] { point }).ToArray();

		private void SetPoint(int index, NPointF point)
		{
			var points = Points;
			if (index < 0)
			{
				Points = new[] { point };
				return;
			}
			points[index] = point;
			Points = points;
		}

		public override NRectangleF Bounds
		{
			get
			{
				var points = Points;
				return points.Length == 0 ? NRectangleF.Empty :
					NRectangleF.FromLTRB(points.Min(p => p.X), points.Min(p => p.Y), points.Max(p => p.X), points.Max(p => p.Y));
			}
			set
			{
				var old = Bounds;
				Points = Points.Select(p => NLinePath.Scale(p, old, value)).ToArray();
			}
		}

		public override void Translate(float dx, float dy)
		{
			var offset = new NPointF(dx, dy);
			Points = Points.Select(p => p + offset).ToArray();
			Labels.Translate(dx, dy);
		}
	}

	public enum RoutableConnectorType
	{
		DynamicHV
	}

	public enum RerouteAutomatically
	{
		No
	}

	/// <summary>
	/// A connector from its start plug to its end plug through its points.
	/// </summary>
	[Serializable]
	public class NRoutableConnector : NPolyPathShape
	{
		private List<NPointF> _between = new List<NPointF>();

		public NRoutableConnector()
		{
			Plugs.AddChild(StartPlug = new NPlug { Name = "StartPlug" });
			Plugs.AddChild(EndPlug = new NPlug { Name = "EndPlug" });
		}

		public NPlug StartPlug { get; }
		public NPlug EndPlug { get; }
		public RerouteAutomatically RerouteAutomatically { get; set; }

		/// <summary>
		/// The start plug's point, the points between and the end plug's point.
		/// </summary>
		public override NPointF[] Points
		{
			get => new[] { StartPlug.Location }.Concat(_between).Concat(new[] { EndPlug.Location }).ToArray();
			set
			{
				if (value == null || value.Length < 2)
				{
					return;
				}
				StartPlug.Location = value[0];
				EndPlug.Location = value[value.Length - 1];
				_between = value.Skip(1).Take(value.Length - 2).ToList();
			}
		}
	}

	[Serializable]
	public class NLayer : NDiagramElementComposite, INElementContainer
	{
	}

	/// <summary>
	/// A library item: the nodes that dropping it into a drawing copies there.
	/// </summary>
	[Serializable]
	public class NMaster : NDiagramElementComposite
	{
		public NMaster()
		{
		}

		public NMaster(INNode node, NGraphicsUnit unit, string name, string description)
		{
			Name = name;
			Description = description;
			Unit = unit;
			AddChild(node);
		}

		public string Description { get; set; }
		public NGraphicsUnit Unit { get; set; }
	}
}

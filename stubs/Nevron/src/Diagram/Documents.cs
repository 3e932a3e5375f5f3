// Stands in for Nevron.Diagram's documents: the drawing document with its layers, the
// library document with its masters, their services, event sink, views, update batches and
// transactions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace Nevron.Diagram
{
	/// <summary>
	/// Raises the document's node events unless paused.
	/// </summary>
	public class NEventSinkService : NService
	{
		public event ChildNodeEventHandler NodeInserted;
		public event ChildNodeCancelEventHandler NodeRemoving;
		public event ChildNodeEventHandler NodeRemoved;
		public event NodePropertyEventHandler NodePropertyChanged;

		internal void OnNodeInserted(NChildNodeEventArgs args)
		{
			if (!IsPaused)
			{
				NodeInserted?.Invoke(args);
			}
		}

		internal bool OnNodeRemoving(NChildNodeCancelEventArgs args)
		{
			if (!IsPaused)
			{
				NodeRemoving?.Invoke(args);
			}
			return !args.Cancel;
		}

		internal void OnNodeRemoved(NChildNodeEventArgs args)
		{
			if (!IsPaused)
			{
				NodeRemoved?.Invoke(args);
			}
		}

		internal void OnNodePropertyChanged(NNodePropertyEventArgs args)
		{
			if (!IsPaused)
			{
				NodePropertyChanged?.Invoke(args);
			}
		}
	}

	[Serializable]
	public class NDocumentInfo
	{
		public string Title { get; set; } = string.Empty;
		public string Author { get; set; }
		public string Description { get; set; }
	}

	/// <summary>
	/// A document: its nodes, the style they inherit, its services and the views that show it.
	/// Changes made between BeginUpdate and EndUpdate refresh the views once, at the end; inserts
	/// and removals made in a transaction are undone by Rollback.
	/// </summary>
	[Serializable]
	public abstract class NDocument : NStyleableElement, INServiceProvider
	{
		[NonSerialized]
		private NEventSinkService _eventSinkService;

		[NonSerialized]
		private NServiceManager _serviceManager;

		[NonSerialized]
		private List<NView> _views;

		[NonSerialized]
		private int _updating;

		[NonSerialized]
		private bool _modifiedBeforeInit;

		[NonSerialized]
		private List<Action> _undo;

		[NonSerialized]
		private int _transactions;

		protected NDocument()
		{
			Style = new NStyle { InteractivityStyle = new NInteractivityStyle() };
		}

		private bool _isModified;

		/// <summary>
		/// Raised when IsModified changes.
		/// </summary>
		[field: NonSerialized]
		public event EventHandler ModifiedChanged;

		public NDocumentInfo Info { get; set; } = new NDocumentInfo();

		/// <summary>
		/// The unit of the document's lengths; its views draw it at the screen's resolution.
		/// </summary>
		public NGraphicsUnit MeasurementUnit { get; set; } = NGraphicsUnit.Millimeter;

		public bool IsModified
		{
			get => _isModified;
			set
			{
				if (_isModified == value)
				{
					return;
				}
				_isModified = value;
				ModifiedChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public NEventSinkService EventSinkService => _eventSinkService ?? (_eventSinkService = new NEventSinkService());
		public NServiceManager ServiceManager => _serviceManager ?? (_serviceManager = new NServiceManager());
		public NView[] Views => ViewList.ToArray();
		internal List<NView> ViewList => _views ?? (_views = new List<NView>());
		private List<Action> Undo => _undo ?? (_undo = new List<Action>());

		public INService GetServiceOfType(Type type) =>
			type.IsInstanceOfType(EventSinkService) ? EventSinkService : ServiceManager.GetServiceOfType(type);

		public void RefreshAllViews() => ViewList.ForEach(view => view.Refresh());

		public void SmartRefreshAllViews()
		{
			if (_updating == 0)
			{
				ViewList.ForEach(view => view.SmartRefresh());
			}
		}

		public void BeginUpdate() => _updating++;

		/// <summary>
		/// Fills the document in one batch: the views refresh once, at EndInit, and what is filled
		/// in leaves IsModified as it was at BeginInit.
		/// </summary>
		public void BeginInit()
		{
			_modifiedBeforeInit = IsModified;
			BeginUpdate();
		}

		public void EndInit()
		{
			EndUpdate();
			IsModified = _modifiedBeforeInit;
		}

		public void EndUpdate()
		{
			if (_updating > 0 && --_updating == 0)
			{
				SmartRefreshAllViews();
			}
		}

		public void StartTransaction(string name)
		{
			if (_transactions++ == 0)
			{
				Undo.Clear();
			}
		}

		public void Commit()
		{
			if (_transactions > 0 && --_transactions == 0)
			{
				Undo.Clear();
			}
		}

		/// <summary>
		/// Undoes the inserts and removals made since the transaction started, the last first.
		/// </summary>
		public void Rollback()
		{
			var undo = Undo.ToList();
			Undo.Clear();
			_transactions = 0;
			undo.Reverse();
			undo.ForEach(action => action());
			SmartRefreshAllViews();
		}

		internal void OnChildInserted(NNode parent, NNode child)
		{
			IsModified = true;
			if (_transactions > 0 && parent is NDiagramElementComposite composite)
			{
				Undo.Add(() => composite.RemoveChild(child));
			}
			EventSinkService.OnNodeInserted(new NChildNodeEventArgs(parent, child));
			SmartRefreshAllViews();
		}

		internal void OnTransactionUndo(Action undo)
		{
			if (_transactions > 0)
			{
				Undo.Add(undo);
			}
		}

		internal bool OnChildRemoving(NNode parent, NNode child) =>
			EventSinkService.OnNodeRemoving(new NChildNodeCancelEventArgs(parent, child));

		internal void OnChildRemoved(NNode parent, NNode child, int index)
		{
			IsModified = true;
			if (_transactions > 0 && parent is NDiagramElementComposite composite)
			{
				Undo.Add(() => composite.InsertChild(index, child));
			}
			foreach (var view in ViewList)
			{
				view.Selection.Deselect(child);
			}
			EventSinkService.OnNodeRemoved(new NChildNodeEventArgs(parent, child));
			SmartRefreshAllViews();
		}
	}

	/// <summary>
	/// A drawing: layers of shapes and connectors on a page of Width by Height.
	/// </summary>
	[Serializable]
	public class NDrawingDocument : NDocument, ISerializable
	{
		public NDrawingDocument()
		{
			var layer = new NLayer { Name = "Layer 1" };
			AddChild(layer);
			ActiveLayer = layer;
			IsModified = false;
		}

		protected NDrawingDocument(SerializationInfo info, StreamingContext context)
		{
			Name = info.GetString("Name");
			UniqueId = (Guid)info.GetValue("UniqueId", typeof(Guid));
			Info = (NDocumentInfo)info.GetValue("Info", typeof(NDocumentInfo));
			Width = info.GetSingle("Width");
			Height = info.GetSingle("Height");
			foreach (var layer in (NLayer[])info.GetValue("Layers", typeof(NLayer[])))
			{
				AddChild(layer);
			}
			ActiveLayer = Layers.ElementAtOrDefault(info.GetInt32("ActiveLayer")) ?? Layers.FirstOrDefault();
			IsModified = false;
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Name", Name);
			info.AddValue("UniqueId", UniqueId);
			info.AddValue("Info", Info);
			info.AddValue("Width", Width);
			info.AddValue("Height", Height);
			info.AddValue("Layers", Layers.ToArray());
			info.AddValue("ActiveLayer", Layers.IndexOf(ActiveLayer));
		}

		public NLayer ActiveLayer { get; set; }
		public List<NLayer> Layers => ChildNodes.OfType<NLayer>().ToList();
		public float Width { get; set; } = 800;
		public float Height { get; set; } = 600;
		/// <summary>
		/// The page; setting it sizes the page to the rectangle, which starts at the origin.
		/// </summary>
		public NRectangleF Bounds
		{
			get => new NRectangleF(0, 0, Width, Height);
			set
			{
				Width = value.Width;
				Height = value.Height;
			}
		}

		public NDrawingView GetMainView() => ViewList.OfType<NDrawingView>().FirstOrDefault();

		/// <summary>
		/// Sizes the page to the shapes it holds with the margins, and never below the minimum.
		/// </summary>
		public void SizeToContent(NSizeF minSize, NMargins margins)
		{
			var models = Layers.SelectMany(l => l.Nodes.OfType<NModel>()).Select(m => m.Bounds).ToList();
			var right = models.Count == 0 ? 0 : models.Max(b => b.Right);
			var bottom = models.Count == 0 ? 0 : models.Max(b => b.Bottom);
			Width = Math.Max(minSize.Width, right + margins.Left + margins.Right);
			Height = Math.Max(minSize.Height, bottom + margins.Top + margins.Bottom);
			SmartRefreshAllViews();
		}
	}

	[Serializable]
	public class NLibraryDocument : NDocument
	{
	}
}

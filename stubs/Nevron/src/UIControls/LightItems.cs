// Stands in for Nevron.UI.WinForm.Controls' light UI items: the tree nodes of NTreeViewEx and
// NTreeList, their collections, notifications and drag and drop arguments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.GraphicsCore;
using Nevron.UI;

namespace Nevron.UI.WinForm.Controls
{
	public static class NLightUINotifyCode
	{
		public const int DrawRequested = 7;
		public const int SelectionChange = 11;
		public const int DoubleClick = 15;
		public const int ContextMenu = 17;
		public const int ClickUp = 21;
	}

	public static class NNotifyCode
	{
		public const int GetTooltipInfo = NLightUINotifyCode.DrawRequested;
		public const int SelectionChanged = NLightUINotifyCode.SelectionChange;
		public const int ShowContextMenu = NLightUINotifyCode.ContextMenu;
	}

	public enum NTreeListItemNotifyCode
	{
		SelectionChanged = NLightUINotifyCode.SelectionChange
	}

	public enum ItemSelectionAction
	{
		Select,
		Deselect,
		ClearAndSelect
	}

	public class NLightUIItemNotifyData
	{
		public NLightUIItemNotifyData(NLightUIItem sender, int notifyCode)
		{
			Sender = sender;
			NotifyCode = notifyCode;
		}

		public NLightUIItem Sender { get; }
		public int NotifyCode { get; }
		public bool Handled { get; set; }
		public bool Cancel { get; set; }
	}

	public delegate void NLightUIItemNotifyEventHandler(object sender, NLightUIItemNotifyData data);

	public class NLightUIItemDragDropEventArgs : EventArgs
	{
		public NLightUIItemDragDropEventArgs(NLightUIItem item, NLightUIItem dragOverItem, Point point)
		{
			Item = item;
			DragOverItem = dragOverItem;
			Point = point;
		}

		public NLightUIItem Item { get; }
		public NLightUIItem DragOverItem { get; }
		public ItemDragDropEffect Effect { get; set; }
		internal Point Point { get; }
	}

	/// <summary>
	/// An object of the light UI: it carries a tag of the caller's.
	/// </summary>
	public abstract class NLightUIObject
	{
		public object Tag { get; set; }
	}

	public abstract class NLightUIItem : NLightUIObject, IDisposable
	{
		private bool _selected;

		public string Text { get; set; }
		public bool Visible { get; set; } = true;
		public bool Enabled { get; set; } = true;
		public bool Selectable { get; set; } = true;
		public Image Image { get; set; }
		public NSize ImageSize { get; set; } = new NSize(16, 16);
		public NTooltipInfo TooltipInfo { get; set; }
		public NContextMenu ContextMenu { get; set; }
		public NLightUIItemCollection OwnerCollection { get; internal set; }
		public NLightUIItem Parent => OwnerCollection?.Owner;
		public int Index => OwnerCollection?.IndexOf(this) ?? -1;
		public NRectangle ViewBounds { get; internal set; }

		public Control Host
		{
			get
			{
				var collection = OwnerCollection;
				while (collection?.Owner != null)
				{
					collection = collection.Owner.OwnerCollection;
				}
				return collection?.Host;
			}
		}

		public bool Selected
		{
			get => _selected;
			set => Select(value ? ItemSelectionAction.Select : ItemSelectionAction.Deselect);
		}

		public void Select(ItemSelectionAction action)
		{
			if (action == ItemSelectionAction.ClearAndSelect && Host is NTreeViewEx tree)
			{
				foreach (var node in tree.SelectedNodes)
				{
					node._selected = false;
				}
			}
			var selected = action != ItemSelectionAction.Deselect && Selectable;
			if (_selected == selected)
			{
				return;
			}
			_selected = selected;
			(Host as ILightItemHost)?.Notify(this, NLightUINotifyCode.SelectionChange);
		}

		public void RemoveFromParent(bool dispose)
		{
			OwnerCollection?.Remove(this);
			if (dispose)
			{
				Dispose();
			}
		}

		public virtual void Dispose()
		{
			OwnerCollection?.Remove(this);
			ContextMenu?.Dispose();
		}
	}

	internal interface ILightItemHost
	{
		void Notify(NLightUIItem item, int notifyCode);
		void OnItemsChanged();
	}

	public class NLightUIItemCollection : IEnumerable
	{
		private readonly List<NLightUIItem> _items = new List<NLightUIItem>();
		private int _suspended;

		internal NLightUIItemCollection(NLightUIItem owner, Control host)
		{
			Owner = owner;
			Host = host;
		}

		public NLightUIItem Owner { get; }
		internal Control Host { get; set; }
		public int Count => _items.Count;

		public event EventHandler Changed;
		public NLightUIItem FirstVisible => _items.FirstOrDefault(item => item.Visible);
		public NLightUIItem this[int index] => _items[index];

		protected NLightUIItem ItemAt(int index) => _items[index];

		public int IndexOf(NLightUIItem item) => _items.IndexOf(item);

		public void Insert(int index, NLightUIItem item)
		{
			item.OwnerCollection?.Remove(item);
			_items.Insert(index, item);
			item.OwnerCollection = this;
			NotifyChanged();
		}

		public void Add(NLightUIItem item) => Insert(_items.Count, item);

		public void AddRange(IEnumerable<NLightUIItem> items)
		{
			Suspend();
			foreach (var item in items.ToList())
			{
				Add(item);
			}
			Resume();
		}

		public bool Remove(NLightUIItem item)
		{
			var index = _items.IndexOf(item);
			if (index < 0)
			{
				return false;
			}
			RemoveAt(index);
			return true;
		}

		public void RemoveAt(int index)
		{
			var item = _items[index];
			_items.RemoveAt(index);
			item.OwnerCollection = null;
			NotifyChanged();
		}

		/// <summary>
		/// Orders the items with the comparer, and the items below them too when deep.
		/// </summary>
		public void Sort(System.Collections.IComparer comparer, bool deep)
		{
			_items.Sort(comparer.Compare);
			if (deep)
			{
				foreach (var node in _items.OfType<NTreeNode>())
				{
					node.Nodes.Sort(comparer, true);
				}
			}
			NotifyChanged();
		}

		public void Clear()
		{
			foreach (var item in _items)
			{
				item.OwnerCollection = null;
			}
			_items.Clear();
			NotifyChanged();
		}

		public void Suspend() => _suspended++;

		public void Resume()
		{
			if (_suspended > 0 && --_suspended == 0)
			{
				NotifyChanged();
			}
		}

		private void NotifyChanged()
		{
			if (_suspended > 0)
			{
				return;
			}
			Changed?.Invoke(this, EventArgs.Empty);
			var collection = this;
			while (collection.Owner?.OwnerCollection != null)
			{
				collection = collection.Owner.OwnerCollection;
			}
			(collection.Host as ILightItemHost)?.OnItemsChanged();
		}

		internal IEnumerable<NLightUIItem> Items => _items;
		IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
	}

	public class NTreeNodeCollection : NLightUIItemCollection, IEnumerable<NTreeNode>
	{
		public NTreeNodeCollection() : this(null, null)
		{
		}

		internal NTreeNodeCollection(NTreeNode owner, Control host) : base(owner, host)
		{
		}

		public new NTreeNode this[int index] => (NTreeNode)ItemAt(index);

		public void Add(NTreeNode node) => base.Add(node);
		public void AddRange(NTreeNode[] nodes) => base.AddRange(nodes);
		public void Insert(int index, NTreeNode node) => base.Insert(index, node);
		public bool Remove(NTreeNode node) => base.Remove(node);
		public int IndexOf(NTreeNode node) => base.IndexOf(node);

		public IEnumerator<NTreeNode> GetEnumerator() => Items.Cast<NTreeNode>().GetEnumerator();
	}

	public class NTreeNode : NLightUIItem
	{
		public NTreeNode()
		{
			Nodes = new NTreeNodeCollection(this, null);
		}

		public NTreeNode(string text) : this()
		{
			Text = text;
		}

		public NTreeNodeCollection Nodes { get; }
		public bool IsExpanded { get; private set; }
		public object DataBoundItem { get; set; }
		public int Depth => Parent is NTreeNode parent ? parent.Depth + 1 : 0;
		public NTreeNode RootParent => Parent is NTreeNode parent ? parent.RootParent : this;

		public T GetDataBoundItem<T>() where T : class => (DataBoundItem ?? Tag) as T;

		public void Expand()
		{
			IsExpanded = true;
			(Host as ILightItemHost)?.OnItemsChanged();
		}

		public void Collapse()
		{
			IsExpanded = false;
			(Host as ILightItemHost)?.OnItemsChanged();
		}

		public void ExpandAll()
		{
			foreach (var node in GetAllChildTreeNodes(true))
			{
				node.IsExpanded = true;
			}
			Expand();
		}

		public void CollapseAll()
		{
			foreach (var node in GetAllChildTreeNodes(true))
			{
				node.IsExpanded = false;
			}
			Collapse();
		}

		/// <summary>
		/// The nodes below this one at every depth, after the node itself when includeSelf.
		/// </summary>
		public IEnumerable<NTreeNode> GetAllChildTreeNodes(bool includeSelf = false)
		{
			if (includeSelf)
			{
				yield return this;
			}
			foreach (var node in Nodes)
			{
				foreach (var child in node.GetAllChildTreeNodes(true))
				{
					yield return child;
				}
			}
		}

		public override void Dispose()
		{
			foreach (var node in Nodes.ToList())
			{
				node.Dispose();
			}
			base.Dispose();
		}
	}
}

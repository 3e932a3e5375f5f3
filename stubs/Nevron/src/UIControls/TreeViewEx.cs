// Stands in for Nevron.UI.WinForm.Controls.NTreeViewEx: a tree of light items drawn one row a
// node, with selection, item notifications and dragging an item onto another to move it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.GraphicsCore;
using Nevron.UI;

namespace Nevron.UI.WinForm.Controls
{
	public enum ItemTextProcessMode
	{
		None,
		Trim,
		Wrap,
		EndEllipsis
	}

	public enum ItemSelectionMode
	{
		One,
		MultiSelection
	}

	/// <summary>
	/// Where an item may be dragged: within the tree, out of it to another control, or both.
	/// </summary>
	[Flags]
	public enum ItemDragDropMode
	{
		None = 0,
		Internal = 1,
		External = 2
	}

	public class NTreeViewEx : Control, ILightItemHost
	{
		private const int RowHeight = 18;
		private const int Indent = 16;
		private NTreeNode _dragItem;
		private Point _dragStart;
		private bool _dragging;
		private NRectangle _adorner;
		private int _suspended;
		private int _scrollOffset;

		public NTreeViewEx()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			Nodes = new NTreeNodeCollection(null, this);
			BackColor = SystemColors.Window;
		}

		public event NLightUIItemNotifyEventHandler ItemNotify;

		public NTreeNodeCollection Nodes { get; }
		public bool EnableHiddenItemTooltips { get; set; } = true;
		public ItemTextProcessMode ItemTextProcessMode { get; set; }
		public ItemSelectionMode SelectionMode { get; set; }
		public ItemDragDropMode ItemDragDropMode { get; set; } = ItemDragDropMode.Internal;
		public bool AllowDragDropClone { get; set; }
		public bool ExpandNodeOnDragOver { get; set; }
		public bool TrackPressedState { get; set; }

		public NTreeNode[] SelectedNodes => AllNodes(Nodes).Where(node => node.Selected).ToArray();

		public void ClearSelection()
		{
			foreach (var node in SelectedNodes)
			{
				node.Selected = false;
			}
			Invalidate();
		}

		public void ClearAllNodes() => Nodes.Clear();

		/// <summary>
		/// Expands the top-level node at the index, with every node below it when deep.
		/// </summary>
		public void Expand(int index, bool deep)
		{
			if (deep)
			{
				Nodes[index].ExpandAll();
			}
			else
			{
				Nodes[index].Expand();
			}
		}

		public void ExpandAll()
		{
			Suspend();
			foreach (var node in Nodes)
			{
				node.ExpandAll();
			}
			Resume();
		}

		/// <summary>
		/// Expands the parents of the node and scrolls the tree so that its row is shown.
		/// </summary>
		public void EnsureVisible(NTreeNode node)
		{
			for (var parent = node.Parent as NTreeNode; parent != null; parent = parent.Parent as NTreeNode)
			{
				if (!parent.IsExpanded)
				{
					parent.Expand();
				}
			}
			LayoutItems();
			var bounds = (Rectangle)node.ViewBounds;
			if (bounds.Bottom > ClientSize.Height)
			{
				_scrollOffset += bounds.Bottom - ClientSize.Height;
			}
			else if (bounds.Top < 0)
			{
				_scrollOffset = Math.Max(0, _scrollOffset + bounds.Top);
			}
			Invalidate();
		}

		/// <summary>
		/// Holds layout and painting until Resume, which lays the items out again.
		/// </summary>
		public void Suspend()
		{
			_suspended++;
			Nodes.Suspend();
		}

		public void Resume()
		{
			Nodes.Resume();
			if (_suspended > 0 && --_suspended == 0)
			{
				LayoutItems();
				Invalidate();
			}
		}

		public NRectangle GetItemRect(NLightUIItem item)
		{
			LayoutItems();
			return item.ViewBounds;
		}

		void ILightItemHost.Notify(NLightUIItem item, int notifyCode) => OnItemNotify(new NLightUIItemNotifyData(item, notifyCode));

		void ILightItemHost.OnItemsChanged()
		{
			if (_suspended > 0)
			{
				return;
			}
			LayoutItems();
			Invalidate();
		}

		protected virtual void OnItemNotify(NLightUIItemNotifyData data)
		{
			ItemNotify?.Invoke(this, data);
		}

		/// <summary>
		/// Decides what a drop on the item under the mouse does: the upper and lower quarter of an
		/// item insert beside it, the middle nests into it; an item never drops into itself.
		/// </summary>
		protected virtual void ProcessItemDragOver(NLightUIItemDragDropEventArgs e)
		{
			if (e.DragOverItem == null || IsSelfOrAncestor(e.Item, e.DragOverItem))
			{
				e.Effect = ItemDragDropEffect.None;
				return;
			}
			var bounds = e.DragOverItem.ViewBounds;
			var quarter = Math.Max(1, bounds.Height / 4);
			e.Effect = e.Point.Y < bounds.Top + quarter || e.Point.Y >= bounds.Bottom - quarter ?
				ItemDragDropEffect.Insert : ItemDragDropEffect.Nest;
		}

		protected virtual void ProcessItemDragEnd(NLightUIItemDragDropEventArgs e)
		{
			if (e.DragOverItem == null || e.Effect == ItemDragDropEffect.None || IsSelfOrAncestor(e.Item, e.DragOverItem))
			{
				return;
			}
			_adorner = GetDragDropAdorner(e);
			ApplyDragDrop(e);
		}

		/// <summary>
		/// The mark drawn while dragging: a thin bar above or below the item for an insert, the
		/// whole item for a nest.
		/// </summary>
		protected virtual NRectangle GetDragDropAdorner(NLightUIItemDragDropEventArgs e)
		{
			if (e.DragOverItem == null || e.Effect == ItemDragDropEffect.None)
			{
				return NRectangle.Empty;
			}
			var bounds = GetItemRect(e.DragOverItem);
			if (e.Effect == ItemDragDropEffect.Nest)
			{
				return bounds;
			}
			var top = e.Point.Y < bounds.Center.Y ? bounds.Top : bounds.Bottom;
			return new NRectangle(bounds.Left, top - 1, bounds.Width, 2);
		}

		protected virtual void ApplyDragDrop(NLightUIItemDragDropEventArgs e)
		{
			var target = e.DragOverItem;
			if (e.Effect == ItemDragDropEffect.Nest && target is NTreeNode parent)
			{
				parent.Nodes.Add(e.Item);
				return;
			}
			var collection = target.OwnerCollection;
			var after = _adorner.Center.Y >= target.ViewBounds.Center.Y;
			e.Item.OwnerCollection?.Remove(e.Item);
			collection.Insert(collection.IndexOf(target) + (after ? 1 : 0), e.Item);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			var node = HitTest(e.Location);
			if (node == null)
			{
				return;
			}
			if (e.Clicks > 1)
			{
				// A double click opens or closes a node with children, as the glyph beside it does.
				if (node.Nodes.Count > 0 && node.IsExpanded)
				{
					node.Collapse();
				}
				else if (node.Nodes.Count > 0)
				{
					node.Expand();
				}
				OnItemNotify(new NLightUIItemNotifyData(node, NLightUINotifyCode.DoubleClick));
				return;
			}
			node.Select(SelectionMode == ItemSelectionMode.MultiSelection && (ModifierKeys & Keys.Control) != 0 ?
				ItemSelectionAction.Select : ItemSelectionAction.ClearAndSelect);
			if (e.Button == MouseButtons.Left)
			{
				_dragItem = node;
				_dragStart = e.Location;
			}
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (_dragItem == null || (e.Button & MouseButtons.Left) == 0)
			{
				return;
			}
			var drag = SystemInformation.DragSize;
			if (!_dragging && Math.Abs(e.X - _dragStart.X) < drag.Width && Math.Abs(e.Y - _dragStart.Y) < drag.Height)
			{
				return;
			}
			_dragging = true;
			if ((ItemDragDropMode & ItemDragDropMode.External) != 0 && !ClientRectangle.Contains(e.Location))
			{
				var data = new DataObject();
				data.SetData(typeof(NTreeNode), _dragItem);
				_dragItem = null;
				_dragging = false;
				_adorner = NRectangle.Empty;
				Invalidate();
				DoDragDrop(data, DragDropEffects.Copy | DragDropEffects.Link | DragDropEffects.Move);
				return;
			}
			if ((ItemDragDropMode & ItemDragDropMode.Internal) == 0)
			{
				return;
			}
			var args = new NLightUIItemDragDropEventArgs(_dragItem, HitTest(e.Location), e.Location);
			ProcessItemDragOver(args);
			_adorner = GetDragDropAdorner(args);
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			// A context menu shown from here gets the mouse.
			Capture = false;
			var node = HitTest(e.Location);
			if (_dragging && (ItemDragDropMode & ItemDragDropMode.Internal) != 0)
			{
				var args = new NLightUIItemDragDropEventArgs(_dragItem, node, e.Location);
				ProcessItemDragOver(args);
				ProcessItemDragEnd(args);
			}
			else if (node != null)
			{
				var code = e.Button == MouseButtons.Right ? NLightUINotifyCode.ContextMenu : NLightUINotifyCode.ClickUp;
				var data = new NLightUIItemNotifyData(node, code);
				OnItemNotify(data);
				if (code == NLightUINotifyCode.ContextMenu && !data.Handled)
				{
					node.ContextMenu?.Show(PointToScreen(e.Location));
				}
			}
			_dragItem = null;
			_dragging = false;
			_adorner = NRectangle.Empty;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (_suspended > 0)
			{
				return;
			}
			LayoutItems();
			foreach (var node in VisibleNodes(Nodes))
			{
				var bounds = (Rectangle)node.ViewBounds;
				if (node.Selected)
				{
					e.Graphics.FillRectangle(SystemBrushes.Highlight, bounds);
				}
				var x = bounds.X;
				if (node.Image != null)
				{
					e.Graphics.DrawImage(node.Image, new Rectangle(x, bounds.Y + 1, node.ImageSize.Width, node.ImageSize.Height));
					x += node.ImageSize.Width + 2;
				}
				TextRenderer.DrawText(e.Graphics, node.Text, Font, new Point(x, bounds.Y + 2),
					node.Selected ? SystemColors.HighlightText : node.Enabled ? ForeColor : SystemColors.GrayText);
			}
			if (!_adorner.IsEmpty)
			{
				using (var pen = new Pen(SystemColors.HotTrack, 2))
				{
					e.Graphics.DrawRectangle(pen, _adorner);
				}
			}
		}

		private NTreeNode HitTest(Point point)
		{
			LayoutItems();
			return VisibleNodes(Nodes).FirstOrDefault(node => ((Rectangle)node.ViewBounds).Contains(point));
		}

		private void LayoutItems()
		{
			var y = -_scrollOffset;
			foreach (var node in VisibleNodes(Nodes))
			{
				var x = Indent * node.Depth;
				node.ViewBounds = new NRectangle(x, y, Math.Max(0, ClientSize.Width - x), RowHeight);
				y += RowHeight;
			}
		}

		private static IEnumerable<NTreeNode> VisibleNodes(IEnumerable<NTreeNode> nodes)
		{
			foreach (var node in nodes.Where(n => n.Visible))
			{
				yield return node;
				if (node.IsExpanded)
				{
					foreach (var child in VisibleNodes(node.Nodes))
					{
						yield return child;
					}
				}
			}
		}

		private static IEnumerable<NTreeNode> AllNodes(IEnumerable<NTreeNode> nodes) =>
			nodes.SelectMany(node => new[] { node }.Concat(AllNodes(node.Nodes)));

		private static bool IsSelfOrAncestor(NLightUIItem item, NLightUIItem of)
		{
			for (var current = of; current != null; current = current.Parent)
			{
				if (current == item)
				{
					return true;
				}
			}
			return false;
		}
	}
}

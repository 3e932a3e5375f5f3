using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.GraphicsCore;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Tree whose nodes bound to a T are put in order by dragging one among its siblings, and which
    /// takes what is dragged onto a node from another control.
    /// </summary>
    public class TreeViewOrderable<T> : NTreeViewEx where T : class
    {
        private NRectangle _adorner = NRectangle.Empty;

        /// <summary>
        /// The bound item moved, its index among its siblings before and after.
        /// </summary>
        public event Action<T, int, int> OnChangeBoundItemIndex;

        /// <summary>
        /// The data dropped from another control and the node it was dropped on.
        /// </summary>
        public event Action<object, NTreeNode> OnExternalDragDrop;

        /// <summary>
        /// A node goes only beside a sibling, so its parent never changes.
        /// </summary>
        protected override void ProcessItemDragOver(NLightUIItemDragDropEventArgs e)
        {
            base.ProcessItemDragOver(e);
            if (e.DragOverItem == null || e.DragOverItem.OwnerCollection != e.Item.OwnerCollection
                || (e.Item as NTreeNode)?.GetDataBoundItem<T>() == null)
            {
                e.Effect = ItemDragDropEffect.None;
                return;
            }

            e.Effect = ItemDragDropEffect.Insert;
        }

        protected override NRectangle GetDragDropAdorner(NLightUIItemDragDropEventArgs e)
        {
            _adorner = base.GetDragDropAdorner(e);
            return _adorner;
        }

        protected override void ApplyDragDrop(NLightUIItemDragDropEventArgs e)
        {
            var node = (NTreeNode)e.Item;
            var collection = node.OwnerCollection;
            var oldIndex = node.Index;
            var targetIndex = e.DragOverItem.Index + (_adorner.Center.Y >= e.DragOverItem.ViewBounds.Center.Y ? 1 : 0);
            // Taking the node out first moves the later siblings up by one.
            var newIndex = targetIndex > oldIndex ? targetIndex - 1 : targetIndex;
            if (newIndex == oldIndex)
            {
                return;
            }

            collection.RemoveAt(oldIndex);
            collection.Insert(newIndex, node);
            OnChangeBoundItemIndex?.Invoke(node.GetDataBoundItem<T>(), oldIndex, newIndex);
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            drgevent.Effect = GetNodeAt(drgevent) != null && drgevent.Data.GetFormats().Length > 0
                ? DragDropEffects.Copy
                : DragDropEffects.None;
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            var node = GetNodeAt(drgevent);
            var formats = drgevent.Data.GetFormats();
            if (node != null && formats.Length > 0)
            {
                OnExternalDragDrop?.Invoke(drgevent.Data.GetData(formats[0]), node);
            }
        }

        private NTreeNode GetNodeAt(DragEventArgs drgevent)
        {
            var point = PointToClient(new Point(drgevent.X, drgevent.Y));
            return ShownNodes(Nodes).FirstOrDefault(node => ((Rectangle)GetItemRect(node)).Contains(point));
        }

        private static IEnumerable<NTreeNode> ShownNodes(IEnumerable<NTreeNode> nodes) =>
            nodes.Where(node => node.Visible)
                .SelectMany(node => new[] { node }.Concat(node.IsExpanded ? ShownNodes(node.Nodes) : Enumerable.Empty<NTreeNode>()));
    }
}

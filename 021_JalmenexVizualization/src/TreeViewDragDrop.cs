using System;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Nevron.UI;

// Types
namespace Jalmenex.Vizualization
{
    /// <summary>
    /// Provides custom drag and drop support for the outline view
    /// </summary>
    public class TreeViewDragDrop : NTreeViewEx
    {
        // Fields
        private NRectangle adorner = NRectangle.Empty;

        // Methods
        protected override void ApplyDragDrop(NLightUIItemDragDropEventArgs e)
        {
            e.DragOverItem.OwnerCollection.Suspend();
            // When the dragged item sits earlier in the same list, removing it shifts later
            // indexes down by one, so the target index is reduced to match. Math.Max keeps it at
            // zero or above.
            int index = e.Item.OwnerCollection == e.DragOverItem.OwnerCollection && e.Item.Index < e.DragOverItem.Index ? Math.Max(0, e.DragOverItem.Index - 1) : e.DragOverItem.Index;

            // Move item into the list of the target, which for a top-level node is the tree's own
            TreeViewDragDrop.MoveItem(e.Item as NTreeNode, (NTreeNodeCollection)e.DragOverItem.OwnerCollection, (adorner.Center.Y < e.DragOverItem.ViewBounds.Center.Y) ? index : (index + 1));

            e.DragOverItem.OwnerCollection.Resume();
        }

        /// <summary>
        /// Without a target item the base handling runs unchanged.
        /// </summary>
        protected override void ProcessItemDragEnd(NLightUIItemDragDropEventArgs e)
        {
            if (e.DragOverItem != null)
            {
                // A drop onto an item is always treated as an insert, never a nest.
                e.Effect = ItemDragDropEffect.Insert;

                this.GetItemRect(e.DragOverItem);
            }

            // Allow normal end method to finish off anything
            base.ProcessItemDragEnd(e);
        }

        protected override NRectangle GetDragDropAdorner(NLightUIItemDragDropEventArgs e)
        {
            // Remember the adorner so the drop position can be determined
            adorner = base.GetDragDropAdorner(e);
            return adorner;
        }

        internal static void MoveItem(NTreeNode item, NTreeNodeCollection nodes, int index)
        {
            // The item is removed first so the insert index refers to the list without it.
            item.OwnerCollection.RemoveAt(item.Index);
            nodes.Insert(index, item);
        }
    }

    public class ScreenDocument : NDrawingDocument
    {
    }
}

/*
 * A do-nothing drag-and-drop handler: it refuses every drop on enter and on over, and its Drop
 * leaves the diagram and event untouched.
 */
using Nevron.Diagram.WinForm;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    internal class DragDropDefaultService : IDragDropElementService
    {
        public static IDragDropElementService Instance { get; } = new DragDropDefaultService();

        /// <summary>
        /// Private, so the static Instance is the only object of this type and every caller shares
        /// it.
        /// </summary>
        private DragDropDefaultService()
        {
        }

        public void Drop(NDragDropTargetTool dragDropTargetTool, DragEventArgs e)
        {
        }

        public bool CanDropOnEnter(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e)
        {
            return false;
        }

        public bool CanDropOnOver(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e)
        {
            return false;
        }
    }
}

/*
 * Contract for drag-and-drop handling of one kind of diagram element. CanDropOnEnter and
 * CanDropOnOver decide whether a drag is accepted as it enters and as it moves, and Drop places
 * the element.
 */
using System.Windows.Forms;
using Nevron.Diagram.WinForm;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    public interface IDragDropElementService
    {
        #region Methods

        void Drop(NDragDropTargetTool dragDropTargetTool, DragEventArgs e);

        bool CanDropOnEnter(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e);

        bool CanDropOnOver(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e);

        #endregion
    }
}

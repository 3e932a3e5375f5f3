/*
 * Declares a drop handler for an NDragDropTargetTool and two boolean checks, one for drag enter
 * and one for drag over, that receive cancelable DragEventArgs wrappers.
 */
using System.Windows.Forms;
using Nevron.Diagram.WinForm;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public interface IDragDropElementService
    {
        void Drop(NDragDropTargetTool dragDropTargetTool, DragEventArgs e);

        bool CanDropOnEnter(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e);

        bool CanDropOnOver(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e);
    }
}

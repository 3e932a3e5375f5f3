/*
 * Drops a dragged diagram element onto the drawing while keeping it inside a limit rectangle. On
 * enter, the element that ExtractElement gets from the drag data supplies its rectangle from
 * GetRectMove, which is stored in _rectLimit. On over, bounds centred on the cursor are tested
 * against that rectangle, and the drag is aborted once they leave it. On drop, the element is
 * added to the active layer, shifted by how far the preview moved, and selected. _rectLimit is the
 * only state shared between the calls, so enter must run before over for the limit to take effect.
 */
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    internal partial class DragDropFromNevronLibraryService : IDragDropElementService
    {
        /// <summary>
        /// Empty means no limit: CanDropOnOver skips the bounds check while this field holds that
        /// value.
        /// </summary>
        private NRectangleF _rectLimit = NRectangleF.Empty;

        public void Drop(NDragDropTargetTool dragDropTargetTool, DragEventArgs e)
        {
            var element = ExtractElement(e.Data);
            if (element == null)
            {
                return;
            }

            var drawingView = dragDropTargetTool.View;

            //We do not need to see the newly added shape for a short period of time.
            drawingView.LockRefresh = true;

            // The finally block unlocks refresh even if adding, translating or selecting throws;
            // Focus after it is reached only when the drop succeeds.
            try
            {
                dragDropTargetTool.Document.ActiveLayer.AddChild(element);

                var preview = drawingView.PreviewManager.Preview;
                // The offset is how far the preview moved from its start; e.g. start X 100 and
                // current X 140 shift the element by 40 along X, and ProcessTransactionResult lets
                // the view handle the batch outcome.
                drawingView.ProcessTransactionResult(new NBatchTranslate(dragDropTargetTool.Document, new NNodeList(new[] { element })).Translate(
                    preview.CurrentBounds.X - preview.StartBounds.X,
                    preview.CurrentBounds.Y - preview.StartBounds.Y,
                    false,
                    false));

                drawingView.Selection.SingleSelect(new NNodeList(new[] { element }));
            }
            finally
            {
                drawingView.LockRefresh = false;
            }
            drawingView.Focus();
        }

        public bool CanDropOnEnter(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e)
        {
            //In dragover options the destination "limit rect" will be restricted to the element being dragged
            var element = ExtractElement(e.NewValue.Data);
            if (element == null)
            {
                return false;
            }
            _rectLimit = element.GetRectMove(dragDropTargetTool.Document);
            return true;
        }

        public bool CanDropOnOver(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e)
        {
            var element = ExtractElement(e.NewValue.Data);
            if (element == null)
            {
                return false;
            }

            var cursorPositionScreen = dragDropTargetTool.View.PointToClient(Cursor.Position);
            if (_rectLimit != NRectangleF.Empty)
            {
                var cursorPositionWorld = dragDropTargetTool.View.SceneToWorld.InvertPoint(new NPointF(cursorPositionScreen));
                // Bounds centred on the cursor: a 60 by 40 element at cursor (200, 100) spans X
                // 170 to 230 and Y 80 to 120, and all of that must lie inside the limit.
                var newElementBounds = new NRectangleF(
                    cursorPositionWorld.X - element.Width / 2,
                    cursorPositionWorld.Y - element.Height / 2,
                    element.Width,
                    element.Height);
                if (_rectLimit.Contains(newElementBounds) == false)
                {
                    // Clearing the effect and aborting the tool cancels the drag rather than only
                    // showing a refused cursor.
                    e.NewValue.Effect = DragDropEffects.None;
                    dragDropTargetTool.Abort();
                    return false;
                }
            }

            return true;
        }
    }
}

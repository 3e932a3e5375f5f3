/*
 * Drops a library element onto the diagram. On enter, the element is taken from the drag data and
 * the area it may move within is recorded. On over, the drag is rejected once the element's
 * rectangle, centred on the cursor, leaves that area. On drop, the element is added to the active
 * layer, shifted by the preview's movement and selected. The recorded area is state shared between
 * the enter and over calls of one drag.
 */
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.PresentationLayer.Presenters;

namespace ProgramRelayFBD.DomainLayer.Helper
{
    internal partial class DragDropFromNevronLibraryService : IDragDropElementService
    {
        #region Fields

        /// <summary>
        /// Empty means no limit, so CanDropOnOver skips the bounds check until CanDropOnEnter sets
        /// an area.
        /// </summary>
        private NRectangleF _rectLimit = NRectangleF.Empty;

        #endregion

        #region Interface Implementations

        #region IDragDropElementService

        public void Drop(NDragDropTargetTool dragDropTargetTool, DragEventArgs e)
        {
            var element = ExtractElement(e.Data);
            // When ExtractElement yields null, the drop is ignored and nothing is added to the
            // document.
            if (element == null)
            {
                return;
            }

            dragDropTargetTool.Document.ActiveLayer.AddChild(element);

            var view = dragDropTargetTool.View;
            var preview = view.PreviewManager.Preview;
            {
                // The element moves by the distance the preview travelled. Example: a preview that
                // started at X=100 and is now at X=140 moves the element 40 units right.
                var batchTranslate = new NBatchTranslate(dragDropTargetTool.Document, new NNodeList {element});
                view.ProcessTransactionResult(batchTranslate.Translate(preview.CurrentBounds.X - preview.StartBounds.X,
                    preview.CurrentBounds.Y - preview.StartBounds.Y, false, false));
            }

            // Leaves the dropped element as the only selected item.
            view.Selection.SingleSelect(new NNodeList {element});
            view.Focus();
        }

        public bool CanDropOnEnter(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e)
        {
            var element = ExtractElement(e.NewValue.Data);
            if (element == null)
            {
                return false;
            }

            // Получаем ограниченный размер контрола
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

            // Запрещаем вносить новый контрол, если вместе с ним
            // события MouseOver происходит за его допустимыми пределами
            var pointClient = dragDropTargetTool.View.PointToClient(Cursor.Position);
            if (_rectLimit != NRectangleF.Empty)
            {
                var pointInScene = dragDropTargetTool.View.SceneToWorld.InvertPoint(new NPointF(pointClient));
                // Builds the element's rectangle centred on the cursor. Example: a 40×20 element
                // at point (100, 50) spans (80, 40) to (120, 60), and it must lie wholly inside
                // the recorded area.
                var rectInScene = new NRectangleF(
                    pointInScene.X - element.Width / 2,
                    pointInScene.Y - element.Height / 2,
                    element.Width, element.Height);
                if (!_rectLimit.Contains(rectInScene))
                {
                    e.NewValue.Effect = DragDropEffects.None;
                    dragDropTargetTool.Abort();
                    return false;
                }
            }

            return true;
        }

        #endregion

        #endregion
    }
}

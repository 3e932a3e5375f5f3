/*
 * Drag-drop handler that accepts nothing: one shared instance refuses every drag on enter and on
 * over, and does nothing on drop. Callers can therefore hold a non-null IDragDropElementService
 * without any element being accepted.
 */
using System.Windows.Forms;
using Nevron.Diagram.WinForm;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Helper
{
    internal class DragDropDefaultService : IDragDropElementService
    {
        #region Static Fields

        private static readonly IDragDropElementService _instance = new DragDropDefaultService();

        #endregion

        #region Properties

        #region Static Properties

        public static IDragDropElementService Instance => _instance;

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// The private constructor makes Instance the only way to get this service, so every caller
        /// shares one stateless object.
        /// </summary>
        private DragDropDefaultService()
        {
        }

        #endregion

        #region Interface Implementations

        #region IDragDropElementService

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

        #endregion

        #endregion
    }
}

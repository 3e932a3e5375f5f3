/*
 * Lets a shape from the active library view be dropped on the diagram. On enter it takes the first
 * child of the selected master together with the rectangle that element may be moved within. On
 * over it refuses any cursor position where the shape, centred on the cursor, would leave that
 * rectangle, and it ends the move there. The drop itself is handed to the tool's base handling.
 * CanDropOnEnter must run first, because over refuses while no element is stored.
 */
namespace ProgramRelayFBD.DomainLayer.Helper
{
	using System.Windows.Forms;
	using Nevron.Diagram;
	using Nevron.Diagram.WinForm;
	using Nevron.GraphicsCore;
	using ProgramRelayFBD.DomainLayer.Interfaces;

	class DragDropFromNevronLibrary : IDragDropElementStrategy
	{
		#region Fields

		private Element _element;
		private readonly NMyDragDropTargetTool _dragDropTool;
		NRectangleF _rectLimit = NRectangleF.Empty;
		#endregion

		#region Constructors
		public DragDropFromNevronLibrary(NMyDragDropTargetTool dragDropTool)
		{
			_dragDropTool = dragDropTool;
		}
		#endregion

		#region methods
		public bool Drop(DragEventArgs e)
		{
			return _dragDropTool.BaseDragDrop(e);
		}

		public bool CanDropOnEnter(DragEventArgs e)
		{
			var master = Program.MainForm.GetActiveLibraryView().Selection.AnchorNode as NMaster;
			if (master == null)
				return false;

			_element = master.GetChildAt(0) as Element;
			if (_element == null)
				return false;

			_rectLimit = _element.GetRectMove(_dragDropTool.Document);
			return _dragDropTool.BaseDragEnter(e);
		}

		public bool CanDropOnOver(DragEventArgs e)
		{
			if (_element == null)
				return false;

			var point = _dragDropTool.View.PointToClient(Cursor.Position);
			// An empty limit means no bound, so only the base drag-over check applies.
			if (_rectLimit != NRectangleF.Empty)
			{
				NPointF worldPoint = _dragDropTool.View.SceneToWorld.InvertPoint(new NPointF(point));
				var rect = new NRectangleF(worldPoint.X - (_element.Width / 2), worldPoint.Y - (_element.Height / 2), _element.Width, _element.Height);
				if (!_rectLimit.Contains(rect))
				{
					e.Effect = DragDropEffects.None;
					_dragDropTool.EndMove();
					return false;
				}
			}

			return _dragDropTool.BaseDragOver(e);
		}
		#endregion
	}
}

/*
 * Drag tool that places one prepared element on the drawing. Activate stores the element, centers
 * it on the start point and seeds a MoveElements tracker with its bounds. Each mouse move shifts
 * the tracked rectangle and shows a forbidden cursor while it lies outside the allowed area. A
 * click inside that area snaps the element to whole coordinates, adds it under an undo group,
 * aligns it to the grid and selects it. It then switches the tool off and raises VariableInserted.
 * The custom cursor is loaded once from an embedded resource and released in Dispose.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Nevron.GraphicsCore;
using Nevron.Collections;
using Nevron.Dom;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.History;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public sealed class MyCreateVariableTool : NDrawingDragTool, IDisposable
    {
        /// <summary>
        /// Вставляемый элемент
        /// </summary>
        private Element insertingElement;

		private NCommandContext _menuCreateVariable;

		/// <summary>
		/// Размещаемые элементы
		/// </summary>
		private readonly NMyMoveTool.MoveElements moveElement;

        private Cursor _toolCursor;

        public event EventHandler VariableInserted;

        public NCommandContext MenuCreateVariable
        {
            get { return _menuCreateVariable; }
            set { _menuCreateVariable = value; }
        }

        public MyCreateVariableTool()
        {
            moveElement = new NMyMoveTool.MoveElements();
        }

        /// <summary>
        /// Метод активации инструмента, когда мышка над картинкой
        /// </summary>
        public void Activate(NCommandContext menuCreateVariable, Element element)
        {
            insertingElement = element;
            _menuCreateVariable = menuCreateVariable;
            moveElement.Reset();
            // The center is set before Add so that the tracker records the element's bounds at the
            // start point, which is the base for later translations.
            insertingElement.Center = StartMouseInfo.ScenePoint;
            moveElement.Add(element, StartMouseInfo.ScenePoint, Document);
        }

		/// <summary>
		/// Loads the cursor lazily and caches it. If the resource is missing, the field stays null
		/// and the lookup is repeated on every call.
		/// </summary>
		private Cursor GetToolCursor()
		{
			if (_toolCursor==null)
			{
                using (Stream streamImage = GetType().Assembly.GetManifestResourceStream(
				"ProgramRelayFBD.Resources.cursor_varOut.ico"))
				{                    
					if (streamImage!=null)
					{
						_toolCursor = new Cursor(streamImage);
					}
				}
			}
			return _toolCursor;
		}
		

        /// <summary>
        /// Перекрытие метода, потому что иначе курсор мыши меняется при наведении на кнопки
        /// и другие компоненты, а не только на схему.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                // An unchanged value returns early, so the cursor is reset only on a real
                // transition.
                if (Enabled == value)
                    return;

                if (value)
                {
                    Document.Style.InteractivityStyle.Cursor.Cursor = GetToolCursor();
                }
                else
                {
                    Document.Style.InteractivityStyle.Cursor.Type = CursorType.Default;
                }
                base.Enabled = value;
            }
        }

        public override bool ProcessClick(EventArgs e)
        {
            // A click while the tracked rectangle lies outside the limit is refused, and nothing
            // is inserted.
            if (!moveElement.Contains())
                return false;

            var drawing = Document;

            var history = (HistoryManager)drawing.GetServiceOfType(typeof(HistoryManager));

            // If an undo group is already open, the insertion joins it instead of starting
            // another.
            if (!history.StartedGroup)
                history.StartTransaction(new GroupAction("Create variable", drawing));

            // Rounds to the nearest whole unit: X 12.4 gives Floor(12.9) = 12, and X 12.5 gives
            // Floor(13.0) = 13.
            insertingElement.Location = new NPointF(
                        (float)Math.Floor(moveElement.RectElemMove.X + 0.5f),
                        (float)Math.Floor(moveElement.RectElemMove.Y + 0.5f));

            drawing.ActiveLayer.AddChild(insertingElement);

            View.AlignToGrid(new NNodeList(new INNode[] { insertingElement }));

            View.Selection.SingleSelect(insertingElement);

            // This goes through the Enabled override, which resets the cursor only if the tool was
            // enabled; the next line sets the default cursor in every case.
            Enabled = false;

            drawing.Style.InteractivityStyle.Cursor.Type = CursorType.Default;

            FireVariableInserted();

            return base.ProcessClick(e);
        }

        public override bool ProcessKeyUp(KeyEventArgs e)
        {
            return base.ProcessKeyUp(e);
        }

        public override bool ProcessMouseMove(MouseEventArgs e)
        {
            // The translation is applied before the check, so the tracker keeps following the
            // pointer even while it is outside the allowed area.
            moveElement.Translate(Controller.MouseInfo.ScenePoint);
            NCursorAttribute cursorAttribute = Document.Style.InteractivityStyle.Cursor;

            if (!moveElement.Contains())
            {
                // Assigned only when the value differs, which avoids repeated writes on every
                // mouse move.
                if (cursorAttribute.Type != CursorType.Forbidden)
                {
                    cursorAttribute.Type = CursorType.Forbidden;
                }

                return false;
            }
            Cursor cursor = GetToolCursor();
            // The cursor is reassigned only when it differs from the cached one; a null cached
            // cursor is compared the same way.
            if (cursorAttribute.Cursor != cursor)
            {
                cursorAttribute.Cursor = cursor;
            }

            return base.ProcessMouseMove(e);
        }

        private void FireVariableInserted()
        {
            // The handler is copied to a local first, so a subscriber removed between the check
            // and the call cannot cause a null invocation.
            var handler = VariableInserted;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only the cached cursor is released; if it was never loaded, nothing is disposed.
        /// </summary>
        public void Dispose()
        {
			if (_toolCursor != null)
			{
				_toolCursor.Dispose();
			}
        }
    }
}

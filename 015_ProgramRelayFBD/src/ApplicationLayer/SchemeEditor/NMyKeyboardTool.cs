using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram.WinForm;
using Nevron.Collections;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.History;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    /// <summary>
    /// Keyboard tool that refuses arrow nudges that would push the selected elements past their
    /// allowed area.
    /// </summary>
    public sealed class NMyKeyboardTool : NKeyboardTool
    {
        /// <summary>
        /// Элементы, перемещаемые за границы (с помощью "стрелок")
        /// </summary>
        private NMyMoveTool.MoveElements moveElement;

        public NMyKeyboardTool() : base()
        {
            moveElement = new NMyMoveTool.MoveElements();
        }

        /// <summary>
        /// Сдвиг или чередование всех выбранных объектов влево
        /// если зажата клавиша Ctrl
        /// </summary>
        protected override void NudgeOrResizeLeft()
        {
            // Each nudge runs inside one view and document update, with Begin and End calls nested
            // in reverse order, and is one undo step, as a move by the mouse is.
            var history = (HistoryManager)Document.GetServiceOfType(typeof(HistoryManager));
            history?.StartTransaction(new GroupAction("Move element", Document));
            View.BeginInit();
            Document.BeginUpdate();

            base.NudgeOrResizeLeft();

            Document.EndUpdate();
            View.EndInit();
            history?.Commit();
        }

        /// <summary>
        /// Сдвиг или чередование всех выбранных объектов вниз
        /// </summary>
        protected override void NudgeOrResizeBottom()
        {
            var history = (HistoryManager)Document.GetServiceOfType(typeof(HistoryManager));
            history?.StartTransaction(new GroupAction("Move element", Document));
            View.BeginInit();
            Document.BeginUpdate();

            base.NudgeOrResizeBottom();

            Document.EndUpdate();
            View.EndInit();
            history?.Commit();
        }

        /// <summary>
        /// Сдвиг или чередование всех выбранных объектов вправо
        /// </summary>
        protected override void NudgeOrResizeRight()
        {
            var history = (HistoryManager)Document.GetServiceOfType(typeof(HistoryManager));
            history?.StartTransaction(new GroupAction("Move element", Document));
            View.BeginInit();
            Document.BeginUpdate();

            base.NudgeOrResizeRight();

            Document.EndUpdate();
            View.EndInit();
            history?.Commit();
        }
        
        /// <summary>
        /// Сдвиг или чередование всех выбранных объектов вверх
        /// </summary>
        protected override void NudgeOrResizeTop()
        {
            var history = (HistoryManager)Document.GetServiceOfType(typeof(HistoryManager));
            history?.StartTransaction(new GroupAction("Move element", Document));
            View.BeginInit();
            Document.BeginUpdate();

            base.NudgeOrResizeTop();

            Document.EndUpdate();
            View.EndInit();
            history?.Commit();
        }

        public override bool IsInputKey(Keys keyData)
        {
            // The bounds and limit are rebuilt from the current selection on every key check.
            moveElement.Reset();

            foreach (Element element in View.Selection.Nodes.OfType<Element>())
            {
                moveElement.Add(element, Controller.MouseInfo.ScenePoint, Document);
            }

            //вычисление сдвига за границу прямоугольной области
            if (moveElement.RectElemMove != NRectangleF.Empty)
                switch (keyData)
                {
                    case Keys.Left:
                        // Returning false stops the key at the limit edge, e.g. with the left side
                        // at X=10 and the limit X=10 a Left press is refused.
                        if (moveElement.RectElemMove.X <= moveElement.RectLimit.X)
                            return false;
                        break;
                    case Keys.Right:
                        if (moveElement.RectElemMove.Right >= moveElement.RectLimit.Right)
                            return false;
                        break;
                    case Keys.Up:
                        if (moveElement.RectElemMove.Y <= moveElement.RectLimit.Y)
                            return false;
                        break;
                    case Keys.Down:
                        if (moveElement.RectElemMove.Bottom >= moveElement.RectLimit.Bottom)
                            return false;
                        break;
                }

            return base.IsInputKey(keyData);
        }
    }
}

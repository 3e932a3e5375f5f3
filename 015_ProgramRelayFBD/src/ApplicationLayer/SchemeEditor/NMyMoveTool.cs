/*
 * Move tool that confines dragged elements to an allowed rectangle and keeps them out of
 * restricted areas. StartMove collects the selected shapes and their internal connectors into a
 * MoveElements tracker, loads the restricted areas and opens a "Move element" undo group. Each
 * Move shifts the tracker by the pointer delta and passes the move to the base tool only while the
 * tracked rectangle fits the limit and touches no restricted area. EndMove finishes the base move
 * and commits the group that StartMove opened. MoveElements itself holds the union of the moved
 * bounds, the intersection of the elements' allowed rectangles and the combined protection mask.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.Dom;
using Nevron.Collections;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.History;
using ProgramRelayFBD.ApplicationLayer.Services;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    /// <summary>
    /// Перемещение элементов и переменных
    /// </summary>
    public sealed class NMyMoveTool : NMoveTool
    {
        /// <summary>
        /// Перемещаемые элементы
        /// </summary>
        private readonly MoveElements moveElement;

        /// <summary>
        /// Supplies the restricted areas afresh at each StartMove, taken from the current view.
        /// </summary>
        private readonly  GetRestrictedPlugAreaService _restrictedAreaService = new GetRestrictedPlugAreaService();

        /// <summary>
        /// Only plain translation is allowed, and dragging never creates duplicates.
        /// </summary>
        public NMyMoveTool()
        {
            moveElement = new MoveElements();

            Mode = MoveToolMode.Translate;
            AllowDuplication = false;
        }

        /// <summary>
        /// Skips the suspended update when nothing was collected or the pointer ended where it
        /// started; the base move and the transaction opened in StartMove are still closed.
        /// </summary>
        protected override void EndMove(bool commit)
        {
            // When nothing was collected or the pointer returned to its start point, no update
            // suspension is needed.
            if (moveElement.Empty || StartMouseInfo.ScenePoint == moveElement.PointLastPos)
            {
                base.EndMove(commit);
                ((HistoryManager)Document.GetServiceOfType(typeof(HistoryManager)))?.Commit();
                return;
            }

            // View and document updates are suspended around the base move and resumed in reverse
            // order, so the moved shapes are refreshed once.
            View.BeginInit();
            Document.BeginUpdate();

            base.EndMove(commit);

            var history = (HistoryManager)Document.GetServiceOfType(typeof(HistoryManager));

            Document.EndUpdate();
            View.EndInit();

            // Commits the group opened in StartMove, so the whole drag is a single undo step.
            history?.Commit();
        }

        protected override void StartMove()
        {
            // The tracker is cleared first, so bounds and limits from an earlier drag do not carry
            // over.
            moveElement.Reset();
            var currentView = View as DrawingView;

            if (currentView != null)
            {
                foreach (INNode node in View.Selection.Nodes)
                {
                    // Routable connectors are not added here; only internal connectors are added
                    // below, so connectors leading outside the selection do not widen the tracked
                    // rectangle.
                    if (node is NRoutableConnector)
                        continue;

                    moveElement.Add(node as NShape, StartMouseInfo.ScenePoint, Document);
                }
            }
            var internalConnectorsForCheck = currentView.Selection.Nodes.GetInternalConnectors();

            foreach (NShape network in internalConnectorsForCheck)
                moveElement.Add(network, StartMouseInfo.ScenePoint, Document);

            // Restricted areas replace the previous list at every start.
            moveElement.SetRestrictedMoveAreas(_restrictedAreaService.GetRestrictedMoveAreas(currentView));

            //выделение внутренних соединений, для перемещения с элементами
            currentView.Selection.MultiSelect(internalConnectorsForCheck);

            var history =(HistoryManager)Document.GetServiceOfType(typeof(HistoryManager));

            // The group must be opened before base.StartMove so that every change made during the
            // drag falls inside it.
            history?.StartTransaction(new GroupAction("Move element", Document));

            base.StartMove();
        }

        protected override void Move()
        {
            // With no collected shapes, the move is ignored entirely.
            if (moveElement.Empty)
                return;

            moveElement.Translate(Controller.MouseInfo.ScenePoint);

            // A refused step still leaves the tracker translated, so the base move resumes as soon
            // as the pointer brings the rectangle back inside.
            if (!moveElement.Contains() || moveElement.IntersectsWithRestrictedAreas())
                return;
            
            base.Move();
        }

        protected override void RequestReadyToActivateCursor(Cursor cursor)
        {
            var currentView = View as DrawingView;
            // The base cursor request runs only when the view has a connector tool that is
            // disabled; otherwise the request is dropped.
            if (currentView != null && currentView.ToolConnector != null &&
                !currentView.ToolConnector.Enabled)
            {
                base.RequestReadyToActivateCursor(cursor);
            }
        }

        /// <summary>
        /// Перемещаемые элементы
        /// </summary>
        public class MoveElements
        {
            /// <summary>
            /// Прямоугольная область в которой должны перемещаться элементы
            /// </summary>
            private NRectangleF _rectLimit = NRectangleF.Empty;

            /// <summary>
            /// Область в элементов, перемещаемая в данный момент
            /// </summary>
            private NRectangleF _rectElemMove = NRectangleF.Empty;

            /// <summary>
            /// Удерживаемые свойства
            /// </summary>
            private AbilitiesMask _protection;

            /// <summary>
            /// Ограничивающие области. 
            /// </summary>
            private List<NRectangleF> _restrictedAreas = new List<NRectangleF>();

            internal MoveElements()
            {
            }

            /// <summary>
            /// Holds the last pointer position seen by Add or Translate; Translate measures its
            /// delta from this point.
            /// </summary>
            internal NPointF PointLastPos { get; private set; }

            /// <summary>
            /// Прямоугольная область в которой должны перемещаться элементы
            /// </summary>
            internal NRectangleF RectLimit => _rectLimit;

            /// <summary>
            /// Область в элементов, перемещаемая в данный момент
            /// </summary>
            internal NRectangleF RectElemMove => _rectElemMove;

            /// <summary>
            /// True while no bounds have been collected since the last Reset.
            /// </summary>
            internal bool Empty => (_rectElemMove == NRectangleF.Empty);

            internal void Add(NShape shape, NPointF pointStart, NDrawingDocument drawing)
            {
                if (shape == null)
                    return;

                // Bounds accumulate as a union. Bounds (0,0,10,10) and (20,0,10,10) give
                // (0,0,30,10).
                _rectElemMove = _rectElemMove == NRectangleF.Empty
                    ? shape.Bounds
                    : NRectangleF.Union(_rectElemMove, shape.Bounds);

                if (shape is Element element)
                {
                    // Each Element narrows the limit by intersecting its own allowed rectangle.
                    // Shapes that are not Element add bounds but no limit.
                    _rectLimit = _rectLimit == NRectangleF.Empty
                        ? element.GetRectMove(drawing)
                        : NRectangleF.Intersection(_rectLimit, element.GetRectMove(drawing));
                }

                // Protection flags are OR-ed together, so a flag set on any collected shape
                // applies to the whole group.
                _protection |= shape.Protection.Mask;
                PointLastPos = pointStart;
            }

            /// <summary>
            /// Clears the rectangles and the protection mask. Restricted areas and PointLastPos
            /// stay until SetRestrictedMoveAreas or the next Add replaces them.
            /// </summary>
            internal void Reset()
            {
                _rectElemMove = NRectangleF.Empty;
                _rectLimit = NRectangleF.Empty;
                _protection = 0;
            }

            internal void Translate(NPointF mousePoint)
            {
                // X moves only when the combined mask lacks MoveX. From PointLastPos (10,10) to a
                // pointer at (15,12), the rectangle shifts by (5,2), or by (0,2) when MoveX is
                // protected.
                _rectElemMove.Translate(
                    (_protection & AbilitiesMask.MoveX) != AbilitiesMask.MoveX
                        ? mousePoint.X - PointLastPos.X
                        : 0,
                    mousePoint.Y - PointLastPos.Y);
                PointLastPos = mousePoint;
            }

            /// <summary>
            /// Вычисление вхождения перемещаемого элемента в прямоугольную область
            /// </summary>
            internal bool Contains()
            {
                // An empty limit means no Element was collected, so any position is accepted.
                return (_rectLimit == NRectangleF.Empty || _rectLimit.Contains(_rectElemMove));
            }

            /// <summary>
            /// Проверка пересечения перемещаемого элемента с областями, в которые запрещено
            /// перемещать
            /// </summary>
            internal bool IntersectsWithRestrictedAreas()
            {
                return _restrictedAreas.Any(item => item.IntersectsWith(_rectElemMove));
            }

            /// <summary>
            /// The sequence is copied into a list, so later changes to the source do not affect the
            /// checks.
            /// </summary>
            public void SetRestrictedMoveAreas(IEnumerable<NRectangleF> restrictedMoveAreas)
            {
                _restrictedAreas = restrictedMoveAreas.ToList();
            }
        }
    }
}

/*
 * Blocks in-place editing while the pointer lies strictly inside the bounds of any selected
 * Element. Only when no such element is under the pointer does the base tool decide whether
 * editing may start.
 */
using System.Linq;
using Nevron.Diagram.WinForm;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public sealed class NMyInplaceEditTool : NInplaceEditTool
    {
        public override bool CanActivate()
        {
            //если есть хотя бы один элемент, который перекрывается курсором, то не показывать
            //редактирования атрибутов выбранного элемента
            var ironMaiden = IsNoControlsOverlapingEditTool();

            return ironMaiden && base.CanActivate();
        }

        /// <summary>
        /// The comparisons are strict, so a pointer exactly on an edge counts as outside. For
        /// bounds spanning X from 10 to 50, X = 10 is outside and X = 11 is inside. Selected nodes
        /// that are not Element are ignored.
        /// </summary>
        private bool IsNoControlsOverlapingEditTool()
        {
            var mousePoint = Controller.MouseInfo.ScenePoint;
            return
                !View.Selection.Nodes.Cast<object>()
                    .Any(
                        node =>
                        (node as Element) is Element element &&
                        mousePoint.X > element.Bounds.Location.X &
                        mousePoint.X < (element.Bounds.RightBottom.X) &
                        mousePoint.Y > element.Bounds.Location.Y &
                        mousePoint.Y < (element.Bounds.RightBottom.Y));
        }
    }
}

/*
 * Returns the rectangles of every IReorderablePlug on the active layer that is not selected, but
 * only when at least one selected node is such a plug; otherwise it returns an empty array. Each
 * rectangle loses one unit at the top: (10,20,50,30) becomes (10,21,50,29).
 */
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.Services
{
    public class GetRestrictedPlugAreaService
    {
        public IEnumerable<NRectangleF> GetRestrictedMoveAreas(NDrawingView view)
        {
            List<IReorderablePlug> selectedNodes = view.Selection.Nodes.OfType<IReorderablePlug>().ToList();

            if (selectedNodes.Any())
            {
                // The selected plugs are captured now, but the layer's nodes are read only when
                // the result is enumerated.
                return view.Document.ActiveLayer.Nodes.OfType<IReorderablePlug>().Where(item => !selectedNodes.Contains(item)).Select(item => CutRectangle(item.Bounds));
            }

            return new NRectangleF[0];
        }

        private NRectangleF CutRectangle(NRectangleF bound)
        {
            return new NRectangleF(bound.Location.X, bound.Location.Y + 1, bound.Width, bound.Height - 1);
        }
    }
}

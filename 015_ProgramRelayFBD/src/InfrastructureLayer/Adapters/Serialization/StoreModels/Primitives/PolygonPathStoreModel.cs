/*
 * Converts a Nevron polygon path to and from an array of System.Drawing points plus its style
 * sheet name, tagged with discriminator 9. The alias Point refers to Nevron's NPointF.
 */
using System.Drawing;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Point = Nevron.GraphicsCore.NPointF;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives
{
    public class PolygonPathStoreModel : BasePrimitiveStoreModel
    {
        #region Свойства

        public PointF[] Points { get; init; }
        public string StyleSheetName { get; init; }

        public override int Discriminator => 9;

        #endregion

        #region Методы

        /// <summary>
        /// Copies the vertices into a new array in their existing order, so vertex order survives a
        /// save and load.
        /// </summary>
        internal static PolygonPathStoreModel From(NPolygonPath p) =>
            new()
            {
                Points = p.Points.Select(item => item.ToPointF()).ToArray(),
                StyleSheetName = p.StyleSheetName
            };

        public NPolygonPath CreatePrimitive()
        {
            // Each stored point is wrapped back into an NPointF. A null Points array makes Select
            // throw ArgumentNullException.
            var polygon = new NPolygonPath(points: Points.Select(item => new Point(point: item)).ToArray());
            polygon.StyleSheetName = StyleSheetName;
            return polygon;
        }

        #endregion
    }
}

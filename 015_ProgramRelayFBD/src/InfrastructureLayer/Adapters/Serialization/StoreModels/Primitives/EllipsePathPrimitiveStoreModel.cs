/*
 * Converts a Nevron ellipse path to and from a store record, tagged with discriminator 6. The
 * record holds the ellipse's center, its bounding size and its style sheet name.
 */
using System.Drawing;
using Nevron.Diagram;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives
{
    public class EllipsePathPrimitiveStoreModel : BasePrimitiveStoreModel
    {
        #region Свойства

        public PointF Center { get; init; }
        public SizeF Size { get; init; }
        public string StyleSheetName { get; init; }

        public override int Discriminator => 6;

        #endregion

        #region Методы

        /// <summary>
        /// Size is taken from the path's bounds rather than from any radius. Loading therefore
        /// rebuilds the ellipse from its center plus that bounding size.
        /// </summary>
        internal static EllipsePathPrimitiveStoreModel From(NEllipsePath p) =>
            new()
            {
                Center = p.Center.ToPointF(),
                Size = p.Bounds.Size.ToSizeF(),
                StyleSheetName = p.StyleSheetName
            };

        public NEllipsePath CreatePrimitive()
        {
            var item = new NEllipsePath(
                center: new NPointF(point: Center),
                size: new NSizeF(size: Size)
            );
            // The style sheet name is assigned after construction, because the constructor accepts
            // only the geometry.
            item.StyleSheetName = StyleSheetName;
            return item;
        }

        #endregion
    }
}

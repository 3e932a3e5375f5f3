/*
 * Round-trips a Nevron rectangle path through its location, width, height and style sheet name,
 * tagged with discriminator 8.
 */
using System.Drawing;
using Nevron.Diagram;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives
{
    public class RectanglePathPrimitiveStoreModel : BasePrimitiveStoreModel
    {
        #region Свойства

        public float X { get; init; }
        public float Y { get; init; }
        public float Width { get; init; }
        public float Height { get; init; }
        public string StyleSheetName { get; init; }

        public override int Discriminator => 8;

        #endregion

        #region Методы

        /// <summary>
        /// Takes X and Y from Location and takes the size separately. For example, a path at
        /// (10,20) sized 30 by 40 stores 10, 20, 30 and 40, and CreatePrimitive passes back the
        /// same location and size.
        /// </summary>
        internal static RectanglePathPrimitiveStoreModel From(NRectanglePath p) =>
            new()
            {
                X = p.Location.X,
                Y = p.Location.Y,
                Width = p.Width,
                Height = p.Height,
                StyleSheetName = p.StyleSheetName
            };

        public NRectanglePath CreatePrimitive()
        {
            var item = new NRectanglePath(
                location: new NPointF(point: new PointF(x: X, y: Y)),
                size: new NSizeF(width: Width, height: Height));
            // The style sheet name has no constructor parameter, so it is set on the finished
            // path.
            item.StyleSheetName = StyleSheetName;
            return item;
        }

        #endregion
    }
}

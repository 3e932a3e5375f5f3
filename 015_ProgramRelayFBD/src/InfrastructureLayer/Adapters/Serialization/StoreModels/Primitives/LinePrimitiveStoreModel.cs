/*
 * Round-trips a Nevron line path through four float coordinates for its start and end points,
 * tagged with discriminator 4.
 */
using Nevron.Diagram;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives
{
    public class LinePrimitiveStoreModel : BasePrimitiveStoreModel
    {
        #region Свойства

        public float StartPointX { get; init; }
        public float StartPointY { get; init; }
        public float EndPointX { get; init; }
        public float EndPointY { get; init; }

        public override int Discriminator => 4;

        #endregion

        #region Методы

        internal static LinePrimitiveStoreModel From(NLinePath p) =>
            new()
            {
                StartPointX = p.StartPoint.X,
                StartPointY = p.StartPoint.Y,
                EndPointX = p.EndPoint.X,
                EndPointY = p.EndPoint.Y
            };

        /// <summary>
        /// The line is rebuilt from the stored coordinates alone, and no name or style is kept. For
        /// example, start (0,0) and end (10,5) come back as a line between those same two points.
        /// </summary>
        public NLinePath CreatePrimitive() =>
            new(startPointX: StartPointX, startPointY: StartPointY, endPointX: EndPointX, endPointY: EndPointY);

        #endregion
    }
}

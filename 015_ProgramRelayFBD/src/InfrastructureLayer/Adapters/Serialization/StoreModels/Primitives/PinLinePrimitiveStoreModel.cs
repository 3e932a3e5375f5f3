using System;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives
{
    /// <summary>
    /// Stores the line of a pin: its end points, the colour of its data type, its name and the id
    /// that ties it to the port it anchors.
    /// </summary>
    public class PinLinePrimitiveStoreModel : BasePrimitiveStoreModel
    {
        #region Свойства

        public Int32 Color { get; init; }
        public LinePrimitiveStoreModel LineModel { get; init; }
        public string Name { get; init; }
        public Guid UniqueId { get; init; }

        public override int Discriminator => 3;

        #endregion

        #region Методы

        // Цвет берётся из стиля линии, если его нет - чёрный
        internal static PinLinePrimitiveStoreModel From(NMyLinePath p) =>
            new()
            {
                Color = (p.Style as Connector.NMyStyle)?.DefaultStrokeStyle?.Color.ToArgb()
                        ?? p.Style?.StrokeStyle?.Color.ToArgb()
                        ?? System.Drawing.Color.Black.ToArgb(),
                LineModel = LinePrimitiveStoreModel.From(p),
                Name = p.Name,
                UniqueId = p.UniqueId
            };

        public NMyLinePath CreatePrimitive()
        {
            var strokeStyle = new NStrokeStyle(System.Drawing.Color.FromArgb(Color));
            return new NMyLinePath(LineModel.StartPointX, LineModel.StartPointY, LineModel.EndPointX, LineModel.EndPointY)
            {
                Name = Name,
                UniqueId = UniqueId,
                Style = new Connector.NMyStyle
                {
                    DefaultStrokeStyle = strokeStyle,
                    StrokeStyle = strokeStyle
                }
            };
        }

        #endregion
    }
}

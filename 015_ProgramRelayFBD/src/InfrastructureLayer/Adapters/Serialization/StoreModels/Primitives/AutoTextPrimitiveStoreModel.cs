/*
 * Stores an auto-text primitive as a nested text record, tagged with discriminator 5. It rebuilds
 * the primitive from that record's text, bounds and name.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives
{
    public class AutoTextPrimitiveStoreModel : BasePrimitiveStoreModel
    {
        #region Свойства

        public TextPrimitiveStoreModel TextModel { get; init; }

        public override int Discriminator => 5;

        #endregion

        #region Методы

        internal static AutoTextPrimitiveStoreModel From(AutoTextPrimitive p) =>
            new()
            {
                TextModel = TextPrimitiveStoreModel.From(p)
            };

        /// <summary>
        /// The primitive is rebuilt from the text, rectangle and name only. The nested
        /// TextStyleModel is read by nothing here, unlike in the ellipse-text model.
        /// </summary>
        public AutoTextPrimitive CreatePrimitive() => new(
            text: TextModel.Text,
            rect:
                new Nevron.GraphicsCore.NRectangleF(x: TextModel.X, y: TextModel.Y,
                    width: TextModel.Width, height: TextModel.Height))
        {
            Name = TextModel.Name
        };

        #endregion
    }
}

/*
 * Converts a Nevron text primitive to and from a record of text, name, location, size and an
 * optional text style, tagged with discriminator 2. The auto-text and ellipse-text store models
 * embed this record as their TextModel.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives
{
    public class TextPrimitiveStoreModel : BasePrimitiveStoreModel
    {
        #region Свойства

        public string Text { get; init; }
        public string Name { get; init; }
        public float X { get; init; }
        public float Y { get; init; }
        public float Width { get; init; }
        public float Height { get; init; }
        public TextStyleStoreModel TextStyleModel { get; init; }

        public override int Discriminator => 2;

        #endregion

        #region Методы

        /// <summary>
        /// A missing Style and a missing TextStyle both give a null TextStyleModel. The property
        /// pattern binds the text style only when it is non-null.
        /// </summary>
        internal static TextPrimitiveStoreModel From(NTextPrimitive p) =>
            new()
            {
                Text = p.Text,
                Name = p.Name,
                X = p.Location.X,
                Y = p.Location.Y,
                Width = p.Width,
                Height = p.Height,
                TextStyleModel = p.Style?.TextStyle is { } a
                    ? TextStyleStoreModel.From(textStyle: a)
                    : null
            };

        public NTextPrimitive CreatePrimitive()
        {
            var item = new NTextPrimitive(text: Text, x: X, y: Y, width: Width, height: Height);
            item.Name = Name;
            // A null TextStyleModel sets Style to null. A primitive saved without a text style
            // therefore loads with no style object at all, not an empty one.
            item.Style = TextStyleModel == null
                ? null
                : new NStyle
                {
                    TextStyle = TextStyleModel.CreateTextStyle()
                };
            return item;
        }

        #endregion
    }
}

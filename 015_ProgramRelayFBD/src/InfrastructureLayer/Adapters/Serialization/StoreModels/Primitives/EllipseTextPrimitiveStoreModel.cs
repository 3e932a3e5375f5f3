/*
 * Stores an ellipsis text primitive as a nested text record plus a style sheet name, tagged with
 * discriminator 7. Loading rebuilds it with its text, bounds, name, text style and style sheet.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

public class EllipseTextPrimitiveStoreModel : BasePrimitiveStoreModel
{
	public TextPrimitiveStoreModel TextModel { get; init; }

	public string StyleSheetName { get; init; }

	public override int Discriminator => 7;

	internal static EllipseTextPrimitiveStoreModel From(EllipsisTextPrimitive p)
	{
		return new EllipseTextPrimitiveStoreModel
		{
			TextModel = TextPrimitiveStoreModel.From(p),
			StyleSheetName = p.StyleSheetName
		};
	}

	public EllipsisTextPrimitive CreatePrimitive()
	{
		// The rectangle is assembled from the nested record's X, Y, Width and Height.
		EllipsisTextPrimitive item = new EllipsisTextPrimitive(TextModel.Text, new NRectangleF(TextModel.X, TextModel.Y, TextModel.Width, TextModel.Height));
		item.Name = TextModel.Name;
		// Assigns a new style that carries only the text style rebuilt from the nested record.
		item.Style = new NStyle
		{
			TextStyle = TextModel.TextStyleModel.CreateTextStyle()
		};
		item.StyleSheetName = StyleSheetName;
		return item;
	}
}

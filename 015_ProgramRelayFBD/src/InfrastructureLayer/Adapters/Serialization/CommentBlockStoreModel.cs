/*
 * Converts a comment text shape on the diagram to a flat store model and back, so comment blocks
 * can be saved and rebuilt. From reads the shape's text style, backplane colours, primitive
 * bounds, z-order and world transform, plus the text alignment held in the shape's Tag.
 * CreateTextShape reverses that: it rebuilds the style and primitive, reapplies the transform and
 * sets a new Tag. Colours are kept as ARGB integers and the alignment as its integer value.
 */
using DomainTemplates;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;
using System.Drawing;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public class CommentBlockStoreModel
{
    public Guid UniqueId { get; init; }

    public int TextAlign { get; init; }

    public int BorderColor { get; init; }

    public int BackgroundColor { get; init; }

    public TextPrimitiveStoreModel TextPrimitiveModel { get; init; }

    public TextStyleStoreModel TextStyleModel { get; init; }

    public bool IsBackplane { get; init; }

    public int ZOrder { get; init; }

    public MatrixStoreModel PrimitiveTransformMatrix { get; init; }

    #region Методы

    internal static CommentBlockStoreModel From(NTextShape textShape)
    {
        // The Tag must already hold the comment wrapper, since the alignment is stored only there;
        // any other shape, including one with no Tag, is rejected.
        if (textShape.Tag is not MyCreateTextTool.PropertyCommentShape propertyCommentShape) throw new InvalidOperationException();

        var textStyles = textShape.Style?.TextStyle ?? throw new InvalidOperationException();
        var textStyle = textStyles;
        return new CommentBlockStoreModel
        {
            UniqueId = textShape.UniqueId,
            TextAlign = (int)propertyCommentShape.TextAlign,
            BackgroundColor = ((NColorFillStyle)textStyle.BackplaneStyle.FillStyle).Color.ToArgb(),
            BorderColor = textStyle.BackplaneStyle.StandardFrameStyle.InnerBorderColor.ToArgb(),
            TextPrimitiveModel = CreateTextPrimitiveStoreModel(textShape.Primitive),
            TextStyleModel = TextStyleStoreModel.From(textStyle),
            IsBackplane = textStyle.BackplaneStyle.Visible,
            ZOrder = textShape.ZOrder,
            PrimitiveTransformMatrix =
                MatrixStoreModel.From(textShape.Primitive.WorldTransform)
        };
    }

    public NTextShape CreateTextShape()
    {
        var textStyle = TextStyleModel.CreateTextStyle();
        textStyle.BackplaneStyle.FillStyle = new NColorFillStyle(Color.FromArgb(BackgroundColor));
        textStyle.BackplaneStyle.StandardFrameStyle.InnerBorderColor = Color.FromArgb(BorderColor);
        textStyle.BackplaneStyle.Visible = IsBackplane;
        var shape = new NTextShape(TextPrimitiveModel.CreatePrimitive())
        {
            UniqueId = UniqueId,
            Style = { TextStyle = textStyle },
        };

        if (PrimitiveTransformMatrix != null) shape.FastTransform(PrimitiveTransformMatrix.CreateMatrix2Df());

        // A negative ZOrder raises no event; otherwise the order is reported through a deferred
        // domain event rather than set on the shape here.
        if (ZOrder >= 0) DomainEvents.RaiseWithDeferredCreation(() => new NodeZOrderDiscoveredEvent(UniqueId, ZOrder));

        var propertyCommentShape = new MyCreateTextTool.PropertyCommentShape(shape)
        {
            TextAlign = (MyCreateTextTool.PropertyCommentShape.TextAlignment)Enum.ToObject(
                typeof(MyCreateTextTool.PropertyCommentShape.TextAlignment),
                TextAlign)
        };
        // Set last so that a later From call on this shape finds the wrapper and its alignment.
        shape.Tag = propertyCommentShape;
        return shape;
    }

    private static TextPrimitiveStoreModel CreateTextPrimitiveStoreModel(NTextPrimitive p)
    {
        var textStyle = p.Style?.TextStyle;
        return new TextPrimitiveStoreModel
        {
            Text = p.Text,
            Name = p.Name,
            X = p.ModelBounds.X,
            Y = p.ModelBounds.Y,
            Width = p.ModelBounds.Width,
            Height = p.ModelBounds.Height,
            TextStyleModel = textStyle is not null ? TextStyleStoreModel.From(textStyle) : null
        };
    }

    #endregion
}

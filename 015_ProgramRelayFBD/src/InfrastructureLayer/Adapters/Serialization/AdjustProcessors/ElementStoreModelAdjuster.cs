/*
 * Produces a moved copy of a stored element: the element's location and the geometry of its
 * drawing primitives are offset by the same deltaX and deltaY. The other values the code carries
 * over, such as sizes, style names and text, pass through unchanged. AdjustElementModelPosition
 * builds the new model. It hands the location to AdjustElementPosition and the primitive array to
 * AdjustPrimitives, which picks a per-type helper for each primitive. The shown code changes
 * nothing in the input: every helper returns a newly built store model.
 */
using System.Drawing;

using System.Linq;

using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

/// <inheritdoc cref="IElementStoreModelAdjuster"/>
public class ElementStoreModelAdjuster : IElementStoreModelAdjuster
{
    /// <inheritdoc cref="IElementStoreModelAdjuster.AdjustElementModelPosition"/>
    public ElementStoreModel AdjustElementModelPosition(ElementStoreModel model, float deltaX, float deltaY)
    {
        // The caller keeps the unshifted original because a fresh model is built. Only Location
        // and Primitives are recomputed. Every other property is assigned straight from the
        // source, so any reference-typed values among them, such as Ports, are shared with the
        // original rather than cloned.
        return new ElementStoreModel
        {
            Version = model.Version,
            UniqueId = model.UniqueId,
            Location = AdjustElementPosition(model, deltaX, deltaY),
            Descriptor = model.Descriptor,
            IsInvertOutput = model.IsInvertOutput,
            Title = model.Title,
            FontSize = model.FontSize,
            Comment = model.Comment,
            PropertyNames = model.PropertyNames,
            OldDisplayNames = model.OldDisplayNames,
            NewDisplayNames = model.NewDisplayNames,
            FbType = model.FbType,
            Primitives = AdjustPrimitives(model.Primitives, deltaX, deltaY),
            Ports = model.Ports,
            IsAddToMacroProperty = model.IsAddToMacroProperty,
            ZOrder = model.ZOrder
        };
    }

    /// <summary>
    /// The anchor point moves by the delta. For example, Location (10, 20) with deltaX 5 and deltaY
    /// -3 gives (15, 17).
    /// </summary>
    private static PointF AdjustElementPosition(ElementStoreModel model, float deltaX, float deltaY)
    {
        return new PointF(model.Location.X + deltaX, model.Location.Y + deltaY);
    }

    /// <summary>
    /// Returns a new array of the same length and order, so index i of the result always
    /// corresponds to index i of the input. An empty array gives an empty array. A null array
    /// throws as soon as Length is read.
    /// </summary>
    private static BasePrimitiveStoreModel[] AdjustPrimitives(BasePrimitiveStoreModel[] primitives, float deltaX, float deltaY)
    {
        var modifiedPrimitives = new BasePrimitiveStoreModel[primitives.Length];
        for (var i = 0; i < primitives.Length; i++)
        {
            // The first arm whose type matches picks the helper. A null entry matches no type
            // pattern and drops to the discard arm, like any primitive of an unlisted type. Such
            // entries are placed in the result unchanged and unmoved.
            modifiedPrimitives[i] = primitives[i] switch
            {
                AutoTextPrimitiveStoreModel autoTextPrimitiveStoreModel => AdjustAutoTextPrimitiveStoreModel(autoTextPrimitiveStoreModel, deltaX, deltaY),
                CustomPathPrimitiveStoreModel customPathPrimitiveStoreModel => AdjustCustomPathPrimitiveStoreModel(customPathPrimitiveStoreModel, deltaX, deltaY),
                EllipsePathPrimitiveStoreModel ellipsePathPrimitiveStoreModel => AdjustEllipsePathPrimitiveStoreModel(ellipsePathPrimitiveStoreModel, deltaX, deltaY),
                EllipseTextPrimitiveStoreModel ellipseTextPrimitiveStoreModel => AdjustEllipseTextPrimitiveStoreModel(ellipseTextPrimitiveStoreModel, deltaX, deltaY),
                LinePrimitiveStoreModel linePrimitiveStoreModel => AdjustLinePrimitiveStoreModel(linePrimitiveStoreModel, deltaX, deltaY),
                PinLinePrimitiveStoreModel pinLinePrimitiveStoreModel => AdjustPinLinePrimitiveStoreModel(pinLinePrimitiveStoreModel, deltaX, deltaY),
                PolygonPathStoreModel polygonPathStoreModel => AdjustPolygonPathStoreModel(polygonPathStoreModel, deltaX, deltaY),
                RectanglePathPrimitiveStoreModel rectanglePathPrimitiveStoreModel => AdjustRectanglePathPrimitiveStoreModel(rectanglePathPrimitiveStoreModel, deltaX, deltaY),
                TextPrimitiveStoreModel textPrimitiveStoreModel => AdjustTextPrimitiveStoreModel(textPrimitiveStoreModel, deltaX, deltaY),
                _ => primitives[i]
            };
        }

        return modifiedPrimitives;
    }

    /// <summary>
    /// Only the nested text model is shifted, through the same helper used for plain text
    /// primitives, so auto text moves exactly like text.
    /// </summary>
    private static AutoTextPrimitiveStoreModel AdjustAutoTextPrimitiveStoreModel(AutoTextPrimitiveStoreModel model, float deltaX, float deltaY)
        => new AutoTextPrimitiveStoreModel
        {
            TextModel = AdjustTextPrimitiveStoreModel(model.TextModel, deltaX, deltaY)
        };

    /// <summary>
    /// Every point gets the same offset. PointTypes is reused as it is and stays aligned with
    /// Points, because the count and order of points do not change. For example, points (0,0) and
    /// (4,2) with delta (1,1) become (1,1) and (5,3).
    /// </summary>
    private static CustomPathPrimitiveStoreModel AdjustCustomPathPrimitiveStoreModel(CustomPathPrimitiveStoreModel model, float deltaX, float deltaY)
        => new CustomPathPrimitiveStoreModel
        {
            Points = model.Points.Select(point => new PointF(point.X + deltaX, point.Y + deltaY)).ToArray(),
            PointTypes = model.PointTypes,
            StyleSheetName = model.StyleSheetName
        };

    /// <summary>
    /// Only the centre moves. Size is kept, because a translation does not change the ellipse's
    /// extent.
    /// </summary>
    private static EllipsePathPrimitiveStoreModel AdjustEllipsePathPrimitiveStoreModel(EllipsePathPrimitiveStoreModel model, float deltaX, float deltaY)
        => new EllipsePathPrimitiveStoreModel
        {
            Center = new PointF(model.Center.X + deltaX, model.Center.Y + deltaY),
            Size = model.Size,
            StyleSheetName = model.StyleSheetName
        };

    /// <summary>
    /// The text position is delegated to AdjustTextPrimitiveStoreModel, and the style name is kept.
    /// </summary>
    private static EllipseTextPrimitiveStoreModel AdjustEllipseTextPrimitiveStoreModel(EllipseTextPrimitiveStoreModel model, float deltaX, float deltaY)
        => new EllipseTextPrimitiveStoreModel
        {
            TextModel = AdjustTextPrimitiveStoreModel(model.TextModel, deltaX, deltaY),
            StyleSheetName = model.StyleSheetName
        };

    /// <summary>
    /// Both end points get the same offset, so the line keeps its length and direction. Start (0,0)
    /// and end (4,0) with delta (2,1) become (2,1) and (6,1). The pin line helper reuses this
    /// method.
    /// </summary>
    private static LinePrimitiveStoreModel AdjustLinePrimitiveStoreModel(LinePrimitiveStoreModel model, float deltaX, float deltaY)
        => new LinePrimitiveStoreModel
        {
            StartPointX = model.StartPointX + deltaX,
            StartPointY = model.StartPointY + deltaY,
            EndPointX = model.EndPointX + deltaX,
            EndPointY = model.EndPointY + deltaY
        };

    /// <summary>
    /// Only the embedded line geometry moves. Color, Name and UniqueId are carried over, so the pin
    /// keeps its identity after the shift.
    /// </summary>
    private static PinLinePrimitiveStoreModel AdjustPinLinePrimitiveStoreModel(PinLinePrimitiveStoreModel model, float deltaX, float deltaY)
        => new PinLinePrimitiveStoreModel
        {
            Color = model.Color,
            LineModel = AdjustLinePrimitiveStoreModel(model.LineModel, deltaX, deltaY),
            Name = model.Name,
            UniqueId = model.UniqueId
        };

    /// <summary>
    /// X and Y of the text box move. Width and Height stay as they are, so the box keeps its size.
    /// The auto text and ellipse text helpers reuse this method.
    /// </summary>
    private static TextPrimitiveStoreModel AdjustTextPrimitiveStoreModel(TextPrimitiveStoreModel model, float deltaX, float deltaY)
        => new TextPrimitiveStoreModel
        {
            Text = model.Text,
            Name = model.Name,
            X = model.X + deltaX,
            Y = model.Y + deltaY,
            Width = model.Width,
            Height = model.Height,
            TextStyleModel = model.TextStyleModel,
        };

    /// <summary>
    /// Same per-point shift as the custom path, producing a new point array in the original order.
    /// </summary>
    private static PolygonPathStoreModel AdjustPolygonPathStoreModel(PolygonPathStoreModel model, float deltaX, float deltaY)
        => new PolygonPathStoreModel
        {
            Points = model.Points.Select(point => new PointF(point.X + deltaX, point.Y + deltaY)).ToArray(),
            StyleSheetName = model.StyleSheetName,
        };

    /// <summary>
    /// X and Y move while Width and Height are kept. For example, X 10, Y 10, Width 30 with delta
    /// (-5, 0) becomes X 5, Y 10, Width 30.
    /// </summary>
    private static RectanglePathPrimitiveStoreModel AdjustRectanglePathPrimitiveStoreModel(RectanglePathPrimitiveStoreModel model, float deltaX, float deltaY)
        => new RectanglePathPrimitiveStoreModel
        {
            X = model.X + deltaX,
            Y = model.Y + deltaY,
            Width = model.Width,
            Height = model.Height,
            StyleSheetName = model.StyleSheetName,
        };
}

/*
 * Maps diagram primitives to their store models and back by switching on type, so shapes can be
 * written out and recreated. To picks the store model for a primitive's runtime type and calls
 * that model's From; From does the reverse by calling CreatePrimitive on whichever store model
 * class it receives. A type missing from either switch throws NotSupportedException, so a new
 * primitive kind needs a case in both methods.
 */
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public sealed class PrimitiveTranslator
{
    internal static BasePrimitiveStoreModel To(NPrimitiveModel primitive)
    {
        BasePrimitiveStoreModel storeModel;
        // A type pattern also matches subclasses, and the first matching case wins, so any
        // primitive deriving from a listed type needs its own case above that type's case to get
        // its own store model.
        switch (primitive)
        {
            case AutoTextPrimitive autoTextPrimitive: storeModel = AutoTextPrimitiveStoreModel.From(autoTextPrimitive); break;
            case EllipsisTextPrimitive ellipsisTextPrimitive: storeModel = EllipseTextPrimitiveStoreModel.From(ellipsisTextPrimitive); break;
            case NTextPrimitive textPrimitive: storeModel = TextPrimitiveStoreModel.From(textPrimitive); break;
            case NMyLinePath linePath: storeModel = PinLinePrimitiveStoreModel.From(linePath); break;
            case NLinePath linePath: storeModel = LinePrimitiveStoreModel.From(linePath); break;
            case NCustomPath customPath: storeModel = CustomPathPrimitiveStoreModel.From(customPath); break;
            case NEllipsePath ellipsePath: storeModel = EllipsePathPrimitiveStoreModel.From(ellipsePath); break;
            case NRectanglePath rectanglePath: storeModel = RectanglePathPrimitiveStoreModel.From(rectanglePath); break;
            case NPolygonPath polygonPath: storeModel = PolygonPathStoreModel.From(polygonPath); break;
            // A primitive of any unlisted type ends here, and its ToString text becomes the
            // exception message.
            default: throw new NotSupportedException(primitive.ToString());
        }

        return storeModel;
    }

    internal static NPrimitiveModel From(BasePrimitiveStoreModel storeModel)
    {
        NPrimitiveModel primitive;
        // Each store model builds its own primitive, so this switch only routes, with the same
        // first-match rule as in To.
        switch (storeModel)
        {
            case CustomPathPrimitiveStoreModel customPathPrimitiveStoreModel:
                primitive = customPathPrimitiveStoreModel.CreatePrimitive();
                break;
            case TextPrimitiveStoreModel textPrimitiveStoreModel:
                primitive = textPrimitiveStoreModel.CreatePrimitive();
                break;
            case PinLinePrimitiveStoreModel pinLinePrimitiveStoreModel:
                primitive = pinLinePrimitiveStoreModel.CreatePrimitive();
                break;
            case LinePrimitiveStoreModel linePrimitiveStoreModel:
                primitive = linePrimitiveStoreModel.CreatePrimitive();
                break;
            case AutoTextPrimitiveStoreModel autoTextPrimitiveStoreModel:
                primitive = autoTextPrimitiveStoreModel.CreatePrimitive();
                break;
            case EllipsePathPrimitiveStoreModel ellipsePathPrimitiveStoreModel:
                primitive = ellipsePathPrimitiveStoreModel.CreatePrimitive();
                break;
            case EllipseTextPrimitiveStoreModel ellipseTextPrimitiveStoreModel:
                primitive = ellipseTextPrimitiveStoreModel.CreatePrimitive();
                break;
            case RectanglePathPrimitiveStoreModel rectanglePathPrimitiveStoreModel:
                primitive = rectanglePathPrimitiveStoreModel.CreatePrimitive();
                break;
            case PolygonPathStoreModel polygonPathStoreModel:
                primitive = polygonPathStoreModel.CreatePrimitive();
                break;
            default:
                throw new NotSupportedException();
        }

        return primitive;
    }
}

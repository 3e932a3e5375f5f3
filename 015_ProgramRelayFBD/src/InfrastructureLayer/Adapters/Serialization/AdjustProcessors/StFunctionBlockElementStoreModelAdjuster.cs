/*
 * Shifts a stored function-block element by a delta. The input must be a
 * StFunctionBlockElementStoreModel. Its inner element model is moved through the injected
 * IElementStoreModelAdjuster, and a new store model is built that carries every other property
 * over as read.
 */
using System;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

/// <summary>
/// Keeps only the adjuster passed to the constructor, which every AdjustPosition call reuses.
/// </summary>
public class StFunctionBlockElementStoreModelAdjuster: IElementAdjuster
{
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;

    public StFunctionBlockElementStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
    {
        _elementStoreModelAdjuster = elementStoreModelAdjuster ?? 
                                     throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
    }

    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Any other element type fails this pattern, and so does null, and raises
        // InvalidOperationException, so callers must route only this model type here.
        if (model is not StFunctionBlockElementStoreModel castedModel)
        {
            throw new InvalidOperationException();
        }

        // The input object is left as it is. A new model and a new ElementBlockStoreModel wrapper
        // are returned, with only ElementModel replaced and the Identificator, name and ids kept.
        return new StFunctionBlockElementStoreModel
        {
            ElementBlockStoreModel = new ElementBlockStoreModel
            {
                ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(castedModel.ElementBlockStoreModel.ElementModel, deltaX, deltaY),
                Identificator = castedModel.ElementBlockStoreModel.Identificator
            },
            Name = castedModel.Name,
            FunctionalBlocksDirectorStoreModel = castedModel.FunctionalBlocksDirectorStoreModel,
            FunctionBlockUId = castedModel.FunctionBlockUId,
            LastModificationId = castedModel.LastModificationId
        };
    }
}

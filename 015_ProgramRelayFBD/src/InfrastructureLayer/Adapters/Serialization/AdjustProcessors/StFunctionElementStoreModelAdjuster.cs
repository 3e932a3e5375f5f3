/*
 * Moves a stored function element by a delta. It accepts only StFunctionElementStoreModel, passes
 * the nested element model to the injected IElementStoreModelAdjuster, and returns a new model
 * that keeps the other properties.
 */
using System;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

public class StFunctionElementStoreModelAdjuster: IElementAdjuster
{
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;

    public StFunctionElementStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
    {
        _elementStoreModelAdjuster = elementStoreModelAdjuster ?? 
                                     throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
    }

    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // A null or mismatched model fails this check and throws InvalidOperationException instead
        // of being returned unchanged.
        if (model is not StFunctionElementStoreModel castedModel)
        {
            throw new InvalidOperationException();
        }

        // Builds a fresh model and a fresh block wrapper rather than editing the input. Only
        // ElementModel changes, and FunctionUId, Identificator and LastModificationId are kept as
        // read.
        return new StFunctionElementStoreModel
        {
            ElementBlockStoreModel = new ElementBlockStoreModel
            {
                ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(castedModel.ElementBlockStoreModel.ElementModel, deltaX, deltaY),
                Identificator = castedModel.ElementBlockStoreModel.Identificator
            },
            Name = castedModel.Name,
            FunctionalBlocksDirectorStoreModel = castedModel.FunctionalBlocksDirectorStoreModel,
            FunctionUId = castedModel.FunctionUId,
            LastModificationId = castedModel.LastModificationId
        };
    }
}

/*
 * Produces a moved ElementLoadFbStoreModel. ElementModel is recalculated by the injected
 * IElementStoreModelAdjuster from deltaX and deltaY, while ConnectedElements and FbVariableIndex
 * are assigned from the source.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

public class ElementLoadFbStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster) : IElementAdjuster
{
    /// <summary>
    /// Null is rejected at construction with ArgumentNullException.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster = elementStoreModelAdjuster
                                                              ?? throw new ArgumentNullException(
                                                                                                 nameof(elementStoreModelAdjuster));

    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Null or any other element type throws InvalidOperationException.
        if (model is not ElementLoadFbStoreModel cpfModel)
            throw new InvalidOperationException();

        // ConnectedElements is assigned straight from the source rather than rebuilt entry by
        // entry, so the deltas do not reach it in this method.
        return new ElementLoadFbStoreModel
               {
                   ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(cpfModel.ElementModel,
                                                                                        deltaX,
                                                                                        deltaY),
                   ConnectedElements = cpfModel.ConnectedElements,
                   FbVariableIndex = cpfModel.FbVariableIndex
               };
    }
}

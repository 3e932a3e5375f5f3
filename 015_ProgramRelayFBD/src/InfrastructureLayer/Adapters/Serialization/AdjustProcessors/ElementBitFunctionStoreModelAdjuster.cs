/*
 * Produces a copy of a bit function element store model whose inner element model is shifted by
 * the deltas through the shared element model adjuster.
 */
using System;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

/// <summary>
/// Перемещает <see cref="ElementBitFunctionStoreModel"/> через матрицу аффинных преобразований. 
/// </summary>
public class ElementBitFunctionStoreModelAdjuster : IElementAdjuster
{
    /// <summary>
    /// Performs the coordinate shift on the inner element model.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;
    
    public ElementBitFunctionStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
    {
        _elementStoreModelAdjuster = elementStoreModelAdjuster
                                     ?? throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
    }

    /// <inheritdoc cref="IElementAdjuster"/>
    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Passing any other model type throws InvalidOperationException instead of returning the
        // model.
        if (model is not ElementBitFunctionStoreModel storeModel)
            throw new InvalidOperationException();

        // Only ElementModel is filled in, so the copy takes no other value from the source.
        return new ElementBitFunctionStoreModel
        {
            ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(storeModel.ElementModel, deltaX, deltaY)
        };
    }
}

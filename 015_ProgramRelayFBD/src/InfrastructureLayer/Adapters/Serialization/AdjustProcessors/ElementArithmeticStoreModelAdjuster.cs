/*
 * Rebuilds an arithmetic element store model with its inner element model shifted by the given
 * deltas through the shared element model adjuster, keeping FbType as it was.
 */
using System;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

/// <summary>
/// Перемещает <see cref="ElementAriphmeticStoreModel"/> через матрицу аффинных преобразований. 
/// </summary>
public class ElementArithmeticStoreModelAdjuster : IElementAdjuster
{
    /// <summary>
    /// Performs the actual coordinate shift on the inner element model.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;

    public ElementArithmeticStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
    {
        _elementStoreModelAdjuster = elementStoreModelAdjuster
                                     ?? throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
    }

    /// <inheritdoc cref="IElementAdjuster"/>
    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Any other model type is rejected with InvalidOperationException, so this adjuster must
        // be registered for this element type only.
        if (model is not ElementAriphmeticStoreModel storeModel)
            throw new InvalidOperationException();

        // A new instance is returned, and the input model is not changed.
        return new ElementAriphmeticStoreModel
        {
            ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(storeModel.ElementModel, deltaX, deltaY),
            FbType = storeModel.FbType
        };
    }
}

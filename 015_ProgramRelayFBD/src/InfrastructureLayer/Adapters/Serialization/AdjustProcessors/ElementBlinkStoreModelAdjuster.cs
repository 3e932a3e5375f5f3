/*
 * Rebuilds a blink element store model with the element model inside its block model shifted by
 * the deltas. The block identificator and the on and off times with their scales are copied over,
 * and the shift itself goes through the shared element model adjuster.
 */
using System;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

/// <summary>
/// Перемещает <see cref="ElementBlinkStoreModel"/> через матрицу аффинных преобразований. 
/// </summary>
public class ElementBlinkStoreModelAdjuster : IElementAdjuster
{
    /// <summary>
    /// Shared shifter used for the nested element model.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;
    
    public ElementBlinkStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
    {
        _elementStoreModelAdjuster = elementStoreModelAdjuster 
                                     ?? throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
    }

    /// <inheritdoc cref="IElementAdjuster"/>
    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // A model of the wrong type throws InvalidOperationException rather than being passed
        // through.
        if (model is not ElementBlinkStoreModel storeModel)
            throw new InvalidOperationException();

        // The nested block model is rebuilt as well, so neither the input model nor its block
        // model is changed.
        return new ElementBlinkStoreModel
        {
            ElementBlockModel = new ElementBlockStoreModel
            {
                ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(storeModel.ElementBlockModel.ElementModel, deltaX, deltaY),
                Identificator = storeModel.ElementBlockModel.Identificator
            },
            TimeOn = storeModel.TimeOn,
            TimeOnScale = storeModel.TimeOnScale,
            TimeOff = storeModel.TimeOff,
            TimeOffScale = storeModel.TimeOffScale
        };
    }
}

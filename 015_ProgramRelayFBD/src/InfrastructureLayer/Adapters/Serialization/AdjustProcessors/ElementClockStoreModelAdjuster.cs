/*
 * Rebuilds a clock element store model whose block model holds the shifted element model, copying
 * the identificator, the on and off times and their masks. The shift itself comes from the shared
 * element model adjuster.
 */
using System;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

/// <summary>
/// Перемещает <see cref="ElementClockStoreModel"/> через матрицу аффинных преобразований. 
/// </summary>
public class ElementClockStoreModelAdjuster : IElementAdjuster
{
    /// <summary>
    /// Shared shifter used for the element model nested in the block model.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;
    
    public ElementClockStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
    {
        _elementStoreModelAdjuster = elementStoreModelAdjuster
                                     ?? throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
    }
    
    /// <inheritdoc cref="IElementAdjuster"/>
    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // A model of the wrong type throws InvalidOperationException rather than being returned
        // unchanged.
        if (model is not ElementClockStoreModel storeModel)
            throw new InvalidOperationException();

        // Both the clock model and its block model are new objects, so the source is left as it
        // was.
        return new ElementClockStoreModel
        {
            ElementBlockModel = new ElementBlockStoreModel
            {
                ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(storeModel.ElementBlockModel.ElementModel, deltaX, deltaY),
                Identificator = storeModel.ElementBlockModel.Identificator
            },
            TimeOn = storeModel.TimeOn,
            TimeOff = storeModel.TimeOff,
            TimeOnMask = storeModel.TimeOnMask,
            TimeOffMask = storeModel.TimeOffMask
        };
    }
}

/*
 * Rebuilds a weekly clock element store model, which wraps a clock model that in turn wraps a
 * block model. Only the element model at the bottom of that chain is shifted through the shared
 * element model adjuster, while times, masks, identificator and Week are copied from the source.
 */
using System;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

/// <summary>
/// Перемещает <see cref="ElementClockWeekStoreModel"/> через матрицу аффинных преобразований. 
/// </summary>
public class ElementClockWeekStoreModelAdjuster : IElementAdjuster
{
    /// <summary>
    /// Shared shifter applied to the innermost element model.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;

    public ElementClockWeekStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
    {
        _elementStoreModelAdjuster = elementStoreModelAdjuster
                                     ?? throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
    }
    
    /// <summary>
    /// Works like the other element adjusters, and the deltas reach the inner adjuster unchanged.
    /// </summary>
    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Any other model type throws InvalidOperationException.
        if (model is not ElementClockWeekStoreModel storeModel)
            throw new InvalidOperationException();
        
        // All three levels are rebuilt, so no object in the source chain is changed.
        return new ElementClockWeekStoreModel
        {
            ElementClockModel = new ElementClockStoreModel
            {
                ElementBlockModel = new ElementBlockStoreModel
                {
                    ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(storeModel.ElementClockModel.ElementBlockModel.ElementModel, deltaX, deltaY),
                    Identificator = storeModel.ElementClockModel.ElementBlockModel.Identificator
                },
                TimeOn = storeModel.ElementClockModel.TimeOn,
                TimeOff = storeModel.ElementClockModel.TimeOff,
                TimeOnMask = storeModel.ElementClockModel.TimeOnMask,
                TimeOffMask = storeModel.ElementClockModel.TimeOffMask
            },
            Week = storeModel.Week
        };
    }
}

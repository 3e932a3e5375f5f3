/*
 * Rebuilds an ElementCounterCtuStoreModel at a shifted position. A new ElementBlockStoreModel gets
 * the ElementModel returned by the injected IElementStoreModelAdjuster for deltaX and deltaY, plus
 * the source Identificator, and FinalValue is copied across.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

public class ElementCounterCtuStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster) : IElementAdjuster
{
    /// <summary>
    /// Must not be null; otherwise the constructor throws ArgumentNullException.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster = elementStoreModelAdjuster
                                                              ?? throw new ArgumentNullException(
                                                                                                 nameof(elementStoreModelAdjuster));

    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Accepts only ElementCounterCtuStoreModel; null and other types throw
        // InvalidOperationException.
        if (model is not ElementCounterCtuStoreModel cpfModel)
            throw new InvalidOperationException();

        // A null ElementBlockModel on the source throws NullReferenceException when its
        // ElementModel is read below.
        return new ElementCounterCtuStoreModel
               {
                   ElementBlockModel = new ElementBlockStoreModel
                                       {
                                           ElementModel =
                                               _elementStoreModelAdjuster.AdjustElementModelPosition(cpfModel
                                                .ElementBlockModel.ElementModel,
                                                deltaX,
                                                deltaY),
                                           Identificator = cpfModel.ElementBlockModel.Identificator
                                       },
                   FinalValue = cpfModel.FinalValue
               };
    }
}

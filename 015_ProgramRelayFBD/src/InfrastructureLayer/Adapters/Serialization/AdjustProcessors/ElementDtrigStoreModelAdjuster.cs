/*
 * Produces an ElementDtrigStoreModel moved by deltaX and deltaY. Its only content, an
 * ElementBlockStoreModel, is rebuilt with the ElementModel returned by the injected
 * IElementStoreModelAdjuster and the unchanged Identificator.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

public class ElementDtrigStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster) : IElementAdjuster
{
    /// <summary>
    /// Null is rejected at construction with ArgumentNullException, so every later call can use the
    /// field directly.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster = elementStoreModelAdjuster
                                                              ?? throw new ArgumentNullException(
                                                                                                 nameof(elementStoreModelAdjuster));

    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // A null model or any other store model type throws InvalidOperationException.
        if (model is not ElementDtrigStoreModel cpfModel)
            throw new InvalidOperationException();

        // Identificator is taken from the source block, so the moved element keeps the same
        // Identificator value; a null source block throws NullReferenceException.
        return new ElementDtrigStoreModel
               {
                   ElementBlockModel = new ElementBlockStoreModel
                                       {
                                           ElementModel =
                                               _elementStoreModelAdjuster.AdjustElementModelPosition(cpfModel
                                                .ElementBlockModel.ElementModel,
                                                deltaX,
                                                deltaY),
                                           Identificator = cpfModel.ElementBlockModel.Identificator
                                       }
               };
    }
}

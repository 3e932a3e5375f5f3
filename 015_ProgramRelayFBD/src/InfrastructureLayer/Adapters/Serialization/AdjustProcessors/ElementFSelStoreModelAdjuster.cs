/*
 * Returns a new ElementFSelStoreModel whose ElementModel is the result of passing the source
 * ElementModel and the two deltas to the injected IElementStoreModelAdjuster.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

public class ElementFSelStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster) : IElementAdjuster
{
    /// <summary>
    /// A null adjuster throws ArgumentNullException when this class is created.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster = elementStoreModelAdjuster
                                                              ?? throw new ArgumentNullException(
                                                                                                 nameof(elementStoreModelAdjuster));

    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Null or non-ElementFSelStoreModel input throws InvalidOperationException, which is what
        // callers receive for a type mismatch.
        if (model is not ElementFSelStoreModel cpfModel)
            throw new InvalidOperationException();

        return new ElementFSelStoreModel
               {
                   ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(cpfModel.ElementModel,
                                                                                        deltaX,
                                                                                        deltaY)
               };
    }
}

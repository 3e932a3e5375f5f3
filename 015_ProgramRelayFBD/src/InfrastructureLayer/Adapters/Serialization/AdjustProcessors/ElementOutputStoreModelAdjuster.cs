/*
 * Moves an ElementOutputStoreModel by constructing a new one with the ElementModel returned by the
 * injected IElementStoreModelAdjuster for deltaX and deltaY, and with Index and OrderExecution
 * taken from the source.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

public class ElementOutputStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster) : IElementAdjuster
{
    /// <summary>
    /// Checked for null at construction; null throws ArgumentNullException.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster = elementStoreModelAdjuster
                                                              ?? throw new ArgumentNullException(
                                                                                                 nameof(elementStoreModelAdjuster));

    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Null or non-ElementOutputStoreModel input throws InvalidOperationException.
        if (model is not ElementOutputStoreModel cpfModel)
            throw new InvalidOperationException();

        // Index and OrderExecution do not depend on the deltas and are assigned unchanged.
        return new ElementOutputStoreModel
               {
                   ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(cpfModel.ElementModel,
                                                                                        deltaX,
                                                                                        deltaY),
                   Index = cpfModel.Index,
                   OrderExecution = cpfModel.OrderExecution
               };
    }
}

/*
 * Returns an ElementLogicStoreModel at a new position. The ElementModel goes through the injected
 * IElementStoreModelAdjuster with the deltas, and FbType and PinDefaultValue are carried over from
 * the source.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

public class ElementLogicStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster) : IElementAdjuster
{
    /// <summary>
    /// Null throws ArgumentNullException when the adjuster is constructed.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster = elementStoreModelAdjuster
                                                              ?? throw new ArgumentNullException(
                                                                                                 nameof(elementStoreModelAdjuster));

    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Throws InvalidOperationException for null or for any type other than
        // ElementLogicStoreModel.
        if (model is not ElementLogicStoreModel cpfModel)
            throw new InvalidOperationException();

        // FbType and PinDefaultValue do not depend on deltaX or deltaY and are assigned as read.
        return new ElementLogicStoreModel
               {
                   ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(cpfModel.ElementModel,
                                                                                        deltaX,
                                                                                        deltaY),
                   FbType = cpfModel.FbType,
                   PinDefaultValue = cpfModel.PinDefaultValue
               };
    }
}

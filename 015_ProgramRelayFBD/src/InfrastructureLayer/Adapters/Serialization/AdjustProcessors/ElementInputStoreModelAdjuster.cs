/*
 * Moves an ElementInputStoreModel by building a new one whose ElementModel comes from the injected
 * IElementStoreModelAdjuster for the given deltas, with Index copied from the source.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

public class ElementInputStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster) : IElementAdjuster
{
    /// <summary>
    /// ArgumentNullException is thrown at construction if no adjuster is supplied.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster = elementStoreModelAdjuster
                                                              ?? throw new ArgumentNullException(
                                                                                                 nameof(elementStoreModelAdjuster));

    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Null and non-ElementInputStoreModel input throw InvalidOperationException.
        if (model is not ElementInputStoreModel cpfModel)
            throw new InvalidOperationException();

        // Index is assigned from the source unchanged; only ElementModel depends on deltaX and
        // deltaY.
        return new ElementInputStoreModel
               {
                   ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(cpfModel.ElementModel,
                                                                                        deltaX,
                                                                                        deltaY),
                   Index = cpfModel.Index
               };
    }
}

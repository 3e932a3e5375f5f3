/*
 * Produces a moved copy of an ElementConstantStoreModel. The ElementModel shift is delegated to
 * the injected IElementStoreModelAdjuster, and Value and Version are carried over from the source
 * model.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

public class ElementConstantStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster) : IElementAdjuster
{
    /// <summary>
    /// Checked once here, so AdjustPosition can call the adjuster without its own null test.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster = elementStoreModelAdjuster
                                                              ?? throw new ArgumentNullException(
                                                                                                 nameof(elementStoreModelAdjuster));

    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Null input fails the type pattern as well, so it throws InvalidOperationException rather
        // than ArgumentNullException.
        if (model is not ElementConstantStoreModel cpfModel)
            throw new InvalidOperationException();

        // Only ElementModel is recomputed; Value and Version are read from the source and assigned
        // unchanged.
        return new ElementConstantStoreModel
               {
                   ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(cpfModel.ElementModel,
                                                                                        deltaX,
                                                                                        deltaY),
                   Value = cpfModel.Value,
                   Version = cpfModel.Version
               };
    }
}

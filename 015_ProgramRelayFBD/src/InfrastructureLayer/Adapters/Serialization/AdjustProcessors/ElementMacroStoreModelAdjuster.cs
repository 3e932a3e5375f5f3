/*
 * Rebuilds an ElementMacroStoreModel at a shifted position. A new ElementBlockStoreModel holds the
 * ElementModel returned by the injected IElementStoreModelAdjuster and the source Identificator.
 * Properties, LastUpdatingId and MacroUniqueId are assigned from the source.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

public class ElementMacroStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster) : IElementAdjuster
{
    /// <summary>
    /// A null argument throws ArgumentNullException at construction.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster = elementStoreModelAdjuster
                                                              ?? throw new ArgumentNullException(
                                                                 nameof(elementStoreModelAdjuster));

    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Null or another store model type throws InvalidOperationException.
        if (model is not ElementMacroStoreModel cpfModel)
            throw new InvalidOperationException();

        // Properties is assigned directly rather than rebuilt from its entries, so nothing inside
        // it is moved by the deltas; a null ElementBlockModel on the source throws
        // NullReferenceException.
        return new ElementMacroStoreModel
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
                   Properties = cpfModel.Properties,
                   LastUpdatingId = cpfModel.LastUpdatingId,
                   MacroUniqueId = cpfModel.MacroUniqueId,
               };
    }
}

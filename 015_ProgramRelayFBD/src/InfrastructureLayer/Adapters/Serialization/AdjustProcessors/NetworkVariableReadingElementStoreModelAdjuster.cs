/*
 * Moves a stored NetworkVariableReadingElementStoreModel by a delta. It verifies the type, shifts
 * the element model through the injected IElementStoreModelAdjuster, and returns a new model with
 * VariableInfoUId, ConnectedElements and DefaultValue copied unchanged.
 */
using System;

using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

/// <inheritdoc cref="IElementAdjuster"/>
public class NetworkVariableReadingElementStoreModelAdjuster : IElementAdjuster
{
    /// <summary>
    /// Shifts the wrapped element model's coordinates. It is readonly and non-null after
    /// construction.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;

    /// <summary>
    /// Конструктор заполнения полей.
    /// </summary>
    /// <param name="elementStoreModelAdjuster"></param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="elementStoreModelAdjuster"/> раван <see langword="null"/>.
    /// </exception>
    public NetworkVariableReadingElementStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
    {
        _elementStoreModelAdjuster = elementStoreModelAdjuster ?? throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
    }

    /// <inheritdoc cref="IElementAdjuster.AdjustPosition(BaseElementStoreModel,float,float)"/>
    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Null or any other model type fails this pattern and results in
        // InvalidOperationException.
        if (model is not NetworkVariableReadingElementStoreModel elementModel)
            throw new InvalidOperationException();

        // ConnectedElements is assigned as it is, so if it is a reference type the new and old
        // models share the same instance.
        var modifiedModel = new NetworkVariableReadingElementStoreModel
        {
            ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(elementModel.ElementModel, deltaX, deltaY),
            VariableInfoUId = elementModel.VariableInfoUId,
            ConnectedElements = elementModel.ConnectedElements,
            DefaultValue = elementModel.DefaultValue,
        };
        return modifiedModel;
    }
}

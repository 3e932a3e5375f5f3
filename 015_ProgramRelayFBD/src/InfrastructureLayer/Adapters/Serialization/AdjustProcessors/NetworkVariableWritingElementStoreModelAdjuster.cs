/*
 * Moves a stored NetworkVariableWritingElementStoreModel by a delta. After an exact-type check,
 * the element model is shifted by the injected adjuster. The new model keeps the same
 * VariableInfoUId, StoreMode and Tolerance.
 */
using System;

using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

/// <inheritdoc cref="IElementAdjuster"/>
public class NetworkVariableWritingElementStoreModelAdjuster : IElementAdjuster
{
    /// <summary>
    /// Collaborator that does the coordinate shift. It is set once in the constructor, which
    /// rejects null.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;

    /// <summary>
    /// Конструктор заполнения полей.
    /// </summary>
    /// <param name="elementStoreModelAdjuster"></param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="elementStoreModelAdjuster"/> раван <see langword="null"/>.
    /// </exception>
    public NetworkVariableWritingElementStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
    {
        _elementStoreModelAdjuster = elementStoreModelAdjuster ?? throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
    }

    /// <inheritdoc cref="IElementAdjuster.AdjustPosition(BaseElementStoreModel,float,float)"/>
    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // InvalidOperationException follows for null or for any model of a different type, since
        // the pattern matches neither.
        if (model is not NetworkVariableWritingElementStoreModel elementModel)
            throw new InvalidOperationException();

        // Only ElementModel is recomputed; the variable identifier, store mode and tolerance pass
        // through untouched.
        var modifiedModel = new NetworkVariableWritingElementStoreModel
        {
            ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(elementModel.ElementModel, deltaX, deltaY),
            VariableInfoUId = elementModel.VariableInfoUId,
            StoreMode = elementModel.StoreMode,
            Tolerance = elementModel.Tolerance,
        };
        return modifiedModel;
    }
}

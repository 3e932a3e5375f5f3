/*
 * Moves a stored MacroInputStoreModel by a delta. It verifies the model type, shifts the wrapped
 * element model through the injected adjuster, and returns a new model with the same Index and
 * InputName.
 */
using System;

using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

/// <inheritdoc cref="IElementAdjuster"/>
public class MacroInputStoreModelAdjuster : IElementAdjuster
{
    /// <summary>
    /// Shared collaborator that shifts coordinates. It is readonly and non-null after construction.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;

    /// <summary>
    /// Конструктор заполнения полей.
    /// </summary>
    /// <param name="elementStoreModelAdjuster"></param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="elementStoreModelAdjuster"/> раван <see langword="null"/>.
    /// </exception>
    public MacroInputStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
    {
        _elementStoreModelAdjuster = elementStoreModelAdjuster ?? throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
    }

    /// <inheritdoc cref="IElementAdjuster.AdjustPosition(BaseElementStoreModel,float,float)"/>
    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Throws InvalidOperationException for null and for a model of any other type, because the
        // pattern matches neither.
        if (model is not MacroInputStoreModel macroInputModel)
            throw new InvalidOperationException();

        // Index and InputName are copied, so the result differs from the input only in position.
        var modifiedModel = new MacroInputStoreModel
        {
            ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(macroInputModel.ElementModel, deltaX, deltaY),
            Index = macroInputModel.Index,
            InputName = macroInputModel.InputName,
        };
        return modifiedModel;
    }
}

/*
 * Moves a stored PidElementStoreModel by a delta. After an exact-type check, it first rebuilds the
 * element block around the element model as shifted by the injected IElementStoreModelAdjuster. It
 * then wraps that block in a new model with every other property copied as it is.
 */
using System;

using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

/// <inheritdoc cref="IElementAdjuster"/>
public class PidElementStoreModelAdjuster : IElementAdjuster
{
    /// <summary>
    /// Collaborator that shifts coordinates. It is assigned only in the constructor, which refuses
    /// null.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;

    /// <summary>
    /// Конструктор заполнения полей.
    /// </summary>
    /// <param name="elementStoreModelAdjuster"></param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="elementStoreModelAdjuster"/> раван <see langword="null"/>.
    /// </exception>
    public PidElementStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
    {
        _elementStoreModelAdjuster = elementStoreModelAdjuster ?? throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
    }

    /// <inheritdoc cref="IElementAdjuster.AdjustPosition(BaseElementStoreModel,float,float)"/>
    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Null and every other model type fail the pattern, which raises
        // InvalidOperationException.
        if (model is not PidElementStoreModel pidModel)
            throw new InvalidOperationException();

        // The block is rebuilt first so it can be placed into the new model.
        // ElementBlockStoreModel and its ElementModel are read directly, so neither may be null on
        // the source.
        var blockModel = new ElementBlockStoreModel
        {
            ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(pidModel.ElementBlockStoreModel.ElementModel, deltaX, deltaY),
            Identificator = pidModel.ElementBlockStoreModel.Identificator,
        };
        // KpValue through Mode are copied unchanged, so the result differs from the input only in
        // the element's position.
        var modifiedModel = new PidElementStoreModel
        {
            ElementBlockStoreModel = blockModel,
            KpValue = pidModel.KpValue,
            KiValue = pidModel.KiValue,
            KdValue = pidModel.KdValue,
            PowerValue = pidModel.PowerValue,
            PowerMin = pidModel.PowerMin,
            PowerMax = pidModel.PowerMax,
            Mode = pidModel.Mode
        };
        return modifiedModel;
    }
}

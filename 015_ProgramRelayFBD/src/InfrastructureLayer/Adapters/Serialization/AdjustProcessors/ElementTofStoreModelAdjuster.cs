/*
 * Moves a stored ElementTofStoreModel by a delta. It checks the exact model type, then rebuilds
 * the model around a new element block. The block's inner element model is shifted by the injected
 * IElementStoreModelAdjuster. The block Identificator, ImpulseTime and TimeScale are copied
 * unchanged.
 */
using System;

using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

/// <inheritdoc cref="IElementAdjuster"/>
public class ElementTofStoreModelAdjuster : IElementAdjuster
{
    /// <summary>
    /// Performs the actual coordinate shift. It is set once by the constructor and is non-null from
    /// then on.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;

    /// <summary>
    /// Конструктор заполнения полей.
    /// </summary>
    /// <param name="elementStoreModelAdjuster"></param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="elementStoreModelAdjuster"/> раван <see langword="null"/>.
    /// </exception>
    public ElementTofStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
    {
        _elementStoreModelAdjuster = elementStoreModelAdjuster ?? throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
    }

    /// <inheritdoc cref="IElementAdjuster.AdjustPosition(BaseElementStoreModel,float,float)"/>
    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Any other model type ends in an InvalidOperationException without a message. So does
        // null, because a null reference fails the type pattern.
        if (model is not ElementTofStoreModel elementModel)
            throw new InvalidOperationException();

        // The nested block and its ElementModel are read directly, so neither may be null on the
        // source model.
        var modifiedModel = new ElementTofStoreModel
        {
            ElementBlockModel = new ElementBlockStoreModel
            {
                ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(elementModel.ElementBlockModel.ElementModel, deltaX, deltaY),
                Identificator = elementModel.ElementBlockModel.Identificator
            },
            ImpulseTime = elementModel.ImpulseTime,
            TimeScale = elementModel.TimeScale
        };
        return modifiedModel;
    }
}

/*
 * Moves a stored InputDynamicStoreModel by a delta. After an exact-type check, its element model
 * is shifted through the injected IElementStoreModelAdjuster. A new model is returned with the
 * index, module, company, serialized data, bit mask, extension name and value mapping copied
 * unchanged.
 */
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

/// <inheritdoc cref="IElementAdjuster"/>
public class InputDynamicStoreModelAdjuster : IElementAdjuster
{
    /// <summary>
    /// Does the geometric shift of the wrapped element model. It is assigned only in the
    /// constructor, which rejects null.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;

    /// <summary>
    /// Конструктор заполнения полей.
    /// </summary>
    /// <param name="elementStoreModelAdjuster"></param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="elementStoreModelAdjuster"/> раван <see langword="null"/>.
    /// </exception>
    public InputDynamicStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
    {
        _elementStoreModelAdjuster = elementStoreModelAdjuster ?? throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
    }

    /// <inheritdoc cref="IElementAdjuster.AdjustPosition(BaseElementStoreModel,float,float)"/>
    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Null or any other model type fails the pattern and raises InvalidOperationException, so
        // callers must route each model to the adjuster for its own type.
        if (model is not InputDynamicStoreModel inputDynamicModel)
            throw new InvalidOperationException();

        // Apart from ElementModel, every property is assigned as it is, so any reference-typed
        // values are shared with the source rather than cloned.
        var modifiedModel = new InputDynamicStoreModel
        {
            ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(inputDynamicModel.ElementModel, deltaX, deltaY),
            InputVariableIndex = inputDynamicModel.InputVariableIndex,
            ModuleName = inputDynamicModel.ModuleName,
            Company = inputDynamicModel.Company,
            ModelSerializedData = inputDynamicModel.ModelSerializedData,
            UsedBitMask = inputDynamicModel.UsedBitMask,
            VariableTypeExtensionName = inputDynamicModel.VariableTypeExtensionName,
            ValueToTypes = inputDynamicModel.ValueToTypes,
        };
        return modifiedModel;
    }
}

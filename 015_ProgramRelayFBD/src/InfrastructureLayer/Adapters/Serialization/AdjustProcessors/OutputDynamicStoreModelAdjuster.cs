/*
 * Moves a stored OutputDynamicStoreModel by a delta. It checks the model type, shifts the element
 * model through the injected IElementStoreModelAdjuster, and builds a new model. That model copies
 * the output index, module name, company, serialized data, bit mask and OrderExecution unchanged.
 */
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

/// <inheritdoc cref="IElementAdjuster"/>
public class OutputDynamicStoreModelAdjuster : IElementAdjuster
{
    /// <summary>
    /// Performs the coordinate shift of the wrapped element model. It is readonly and non-null once
    /// constructed.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;

    /// <summary>
    /// Конструктор заполнения полей.
    /// </summary>
    /// <param name="elementStoreModelAdjuster"></param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="elementStoreModelAdjuster"/> раван <see langword="null"/>.
    /// </exception>
    public OutputDynamicStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
    {
        _elementStoreModelAdjuster = elementStoreModelAdjuster ?? throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
    }

    /// <inheritdoc cref="IElementAdjuster.AdjustPosition(BaseElementStoreModel,float,float)"/>
    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // A null model or any other type fails the pattern and raises InvalidOperationException
        // without a message.
        if (model is not OutputDynamicStoreModel outputDynamicModel)
            throw new InvalidOperationException();

        // OrderExecution is copied as it is, so moving the element does not change its stored
        // execution order; only ElementModel differs from the input.
        var modifiedModel = new OutputDynamicStoreModel
        {
            ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(outputDynamicModel.ElementModel, deltaX, deltaY),
            OutputVariableIndex = outputDynamicModel.OutputVariableIndex,
            ModuleName = outputDynamicModel.ModuleName,
            Company = outputDynamicModel.Company,
            ModelSerializedData = outputDynamicModel.ModelSerializedData,
            UsedBitMask = outputDynamicModel.UsedBitMask,
            OrderExecution = outputDynamicModel.OrderExecution
        };
        return modifiedModel;
    }
}

/*
 * Moves a stored ModuleOutputElementStoreModel by a delta. The type is checked, then the element
 * model is shifted through the injected adjuster. The module, company, extension identifier,
 * output index, serialized data, ExecutionOrder, bit mask and variable model are copied unchanged
 * into a new model.
 */
using System;

using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

/// <inheritdoc cref="IElementAdjuster"/>
public class ModuleOutputElementStoreModelAdjuster : IElementAdjuster
{
    /// <summary>
    /// Collaborator that shifts the element geometry. It is assigned only by the constructor, which
    /// refuses null.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;

    /// <summary>
    /// Конструктор заполнения полей.
    /// </summary>
    /// <param name="elementStoreModelAdjuster"></param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="elementStoreModelAdjuster"/> раван <see langword="null"/>.
    /// </exception>
    public ModuleOutputElementStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
    {
        _elementStoreModelAdjuster = elementStoreModelAdjuster ?? throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
    }

    /// <inheritdoc cref="IElementAdjuster.AdjustPosition(BaseElementStoreModel,float,float)"/>
    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // A model of another type, or null, fails the pattern and leads to
        // InvalidOperationException.
        if (model is not ModuleOutputElementStoreModel elementModel)
            throw new InvalidOperationException();

        // ExecutionOrder is copied as it is, so moving an output does not alter its stored
        // ordering value; only ElementModel is recomputed.
        var modifiedModel = new ModuleOutputElementStoreModel
        {
            ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(elementModel.ElementModel, deltaX, deltaY),
            ModuleName = elementModel.ModuleName,
            Company = elementModel.Company,
            ExtensionModuleUId = elementModel.ExtensionModuleUId,
            OutputVariableIndex = elementModel.OutputVariableIndex,
            ModelSerializedData = elementModel.ModelSerializedData,
            ExecutionOrder = elementModel.ExecutionOrder,
            UsedBitMask = elementModel.UsedBitMask,
            VariableModel = elementModel.VariableModel,
        };
        return modifiedModel;
    }
}

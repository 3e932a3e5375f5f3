/*
 * Moves a stored ModuleInputElementStoreModel by a delta. Once the type is verified, the element
 * model is shifted by the injected IElementStoreModelAdjuster. A new model is returned with the
 * variable index, module name, company, serialized data, extension module identifier, type
 * extension name, value mapping and variable model copied as they are.
 */
using System;

using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

/// <inheritdoc cref="IElementAdjuster"/>
public class ModuleInputElementStoreModelAdjuster : IElementAdjuster
{
    /// <summary>
    /// Performs the coordinate shift for the wrapped element model. It is readonly and guaranteed
    /// non-null by the constructor.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;

    /// <summary>
    /// Конструктор заполнения полей.
    /// </summary>
    /// <param name="elementStoreModelAdjuster"></param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="elementStoreModelAdjuster"/> раван <see langword="null"/>.
    /// </exception>
    public ModuleInputElementStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
    {
        _elementStoreModelAdjuster = elementStoreModelAdjuster ?? throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
    }

    /// <inheritdoc cref="IElementAdjuster.AdjustPosition(BaseElementStoreModel,float,float)"/>
    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // InvalidOperationException is raised for null and for any other model type, since neither
        // matches the pattern.
        if (model is not ModuleInputElementStoreModel elementModel)
            throw new InvalidOperationException();

        // Every property other than ElementModel is assigned directly, so reference-typed values
        // such as VariableModel, if it is one, end up shared between the source and the result.
        var modifiedModel = new ModuleInputElementStoreModel
        {
            ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(elementModel.ElementModel, deltaX, deltaY),
            InputVariableIndex = elementModel.InputVariableIndex,
            ModuleName = elementModel.ModuleName,
            Company = elementModel.Company,
            ModelSerializedData = elementModel.ModelSerializedData,
            ExtensionModuleUId = elementModel.ExtensionModuleUId,
            VariableTypeExtensionName = elementModel.VariableTypeExtensionName,
            ValueToTypes = elementModel.ValueToTypes,
            VariableModel = elementModel.VariableModel,
        };
        return modifiedModel;
    }
}

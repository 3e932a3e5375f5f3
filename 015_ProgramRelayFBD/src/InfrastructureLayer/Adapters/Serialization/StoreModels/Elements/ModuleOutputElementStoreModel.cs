/*
 * Converts an output element of an extension module between its snapshot and stored form. Besides
 * the element data it keeps the output variable index, module name, company, module id, the
 * module's serialized data as an opaque string, execution order, an optional bit-mask flag and a
 * nested variable description.
 */
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

/// <summary>
/// Данные выходного элемента модуля расширения. Discriminator 36.
/// </summary>
public class ModuleOutputElementStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 36;
    public ElementStoreModel ElementModel { get; init; }
    public int OutputVariableIndex { get; init; }
    public string ModuleName { get; init; }
    public string Company { get; init; }
    public Guid ExtensionModuleUId { get; init; }
    public string ModelSerializedData { get; init; }
    public int ExecutionOrder { get; init; }
    /// <summary>
    /// Nullable, so a missing flag stays distinct from false across a save and load.
    /// </summary>
    public bool? UsedBitMask { get; init; }
    public ModuleVariableInfoStoreModel VariableModel { get; init; }

    internal static ModuleOutputElementStoreModel From(ModuleOutputElementSnapshot snapshot) =>
        new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            OutputVariableIndex = snapshot.OutputVariableIndex,
            ModuleName = snapshot.ModuleName,
            Company = snapshot.Company,
            ExtensionModuleUId = snapshot.ExtensionModuleUId,
            ModelSerializedData = snapshot.ModelSerializedData,
            ExecutionOrder = snapshot.ExecutionOrder,
            UsedBitMask = snapshot.UsedBitMask,
            VariableModel = ModuleVariableInfoStoreModel.From(snapshot.VariableInfoSnapshot)
        };

    /// <summary>
    /// The module id is stored both here and in VariableModel; each copy is restored from its own
    /// field.
    /// </summary>
    public ModuleOutputElementSnapshot CreateElementSnapshot() =>
        new(ElementModel.CreateElementSnapshot(), OutputVariableIndex, ModuleName, Company, ExtensionModuleUId,
            ModelSerializedData, ExecutionOrder, UsedBitMask, VariableModel.CreateVariableSnapshot());
}

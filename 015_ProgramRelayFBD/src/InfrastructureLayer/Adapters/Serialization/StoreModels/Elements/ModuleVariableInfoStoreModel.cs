/*
 * Stores the description of an extension module variable, namely the module id, the variable's
 * index and its data type, and rebuilds the snapshot from them.
 */
using System;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

/// <summary>
/// Данные переменной модуля расширения: модуль, номер переменной и тип данных.
/// </summary>
public class ModuleVariableInfoStoreModel
{
    public Guid ExtensionModuleUId { get; init; }
    public int VariableIndex { get; init; }
    public VariableType DataType { get; init; }

    internal static ModuleVariableInfoStoreModel From(ModuleVariableInfoSnapshot snapshot) =>
        new()
        {
            ExtensionModuleUId = snapshot.ExtensionModuleUId,
            VariableIndex = snapshot.VariableIndex,
            DataType = snapshot.DataType
        };

    /// <summary>
    /// The constructor takes the index and type first and the module id last, unlike the property
    /// order.
    /// </summary>
    internal ModuleVariableInfoSnapshot CreateVariableSnapshot() => new(VariableIndex, DataType, ExtensionModuleUId);
}

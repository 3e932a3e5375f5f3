/*
 * Converts a function block instance variable to and from a storable record that holds its name,
 * its template name and its data type as an int.
 */
using System;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

public sealed class FunctionBlockInstanceStoreModel
{
    #region Properties

    public required string? Name { get; init; }

    public required string? TemplateName { get; init; }

    public required int VariableDataType { get; init; }
    
    #endregion

    internal static FunctionBlockInstanceStoreModel From(VariableAsFbInstanceSnapshot snapshot)
    {
        return new FunctionBlockInstanceStoreModel
        {
            Name = snapshot.VariableSnapshot.Name,
            TemplateName = snapshot.FunctionBlockTemplateName,
            VariableDataType = (int)snapshot.VariableSnapshot.Type
        };
    }

    public VariableAsFbInstanceSnapshot CreateFunctionBlockInstanceSnapshot()
    {
        // The storage type is not stored, so every rebuilt variable gets StorageType.Memory.
        // Enum.ToObject accepts any int, including values that VariableType does not define.
        return new VariableAsFbInstanceSnapshot(
            new VariableSnapshot(this.Name, StorageType.Memory,
                (VariableType)Enum.ToObject(typeof(VariableType), this.VariableDataType)),
            this.TemplateName);
    }
}

/*
 * Holds the stored form of an exported function block: its id and name, inputs and outputs with
 * their data types and variable indexes, source code, variable tables, nested block instances,
 * array ranges and two modification guids. Discriminator 2 tells it apart from other
 * BaseProgramElementStoreModel subtypes; the function model uses 1.
 */
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

public sealed class ExportedFunctionBlockStoreModel : BaseProgramElementStoreModel
{
    public Guid Id { get; init; }

    public string Name { get; init; }

    public string[] InputNames { get; init; }

    public int[] InputDataTypes { get; init; }

    public int[] InputVariableIndexes { get; init; }

    public string[] OutputNames { get; init; }

    public int[] OutputDataTypes { get; init; }

    public int[] OutputVariableIndexes { get; init; }

    public string SourceCode { get; init; }

    public Guid LastModificationId { get; init; }

    public int[] VariableStorageTypes { get; init; }

    public int[] VariableDataTypes { get; init; }

    public string[] VariableNames { get; init; }

    public string[] DefaultValues { get; init; }

    public int[] VariableIndexes { get; init; }

    public FunctionBlockInstanceStoreModel[] FbInstances { get; init; }

    public int[] FbInstanceIndexes { get; init; }

    public ArrayRangesStoreModel[] ArrayRanges { get; init; }

    public Guid ModificationLabel { get; init; }

    public override int Discriminator => 2;

    public ExportedFunctionBlockStoreModel() : base()
    {
    }

    /// <summary>
    /// Copies all nineteen properties declared here by reference, so the arrays are shared with the
    /// source; the base part comes from its parameterless constructor. Because every property is
    /// init-only, pairing this constructor with an object initializer gives a copy with chosen
    /// properties replaced.
    /// </summary>
    public ExportedFunctionBlockStoreModel(ExportedFunctionBlockStoreModel other)
    {
        Name = other.Name;
        ModificationLabel = other.ModificationLabel;
        ArrayRanges = other.ArrayRanges;
        LastModificationId = other.LastModificationId;
        VariableStorageTypes = other.VariableStorageTypes;
        VariableDataTypes = other.VariableDataTypes;
        SourceCode = other.SourceCode;
        DefaultValues = other.DefaultValues;
        FbInstanceIndexes = other.FbInstanceIndexes;
        FbInstances = other.FbInstances;
        Id = other.Id;
        InputDataTypes = other.InputDataTypes;
        InputNames = other.InputNames;
        InputVariableIndexes = other.InputVariableIndexes;
        OutputDataTypes = other.OutputDataTypes;
        OutputNames = other.OutputNames;
        OutputVariableIndexes = other.OutputVariableIndexes;
        VariableIndexes = other.VariableIndexes;
        VariableNames = other.VariableNames;
    }
}

/*
 * Holds the stored form of an exported function: its id, named and typed inputs, a single output
 * type, source code and two modification guids, tagged with discriminator 1.
 */
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

public class ExportedFunctionStoreModel : BaseProgramElementStoreModel
{
    public Guid FunctionId { get; init; }

    public string[] InputNames { get; init; }

    public int[] InputDataTypes { get; init; }

    public int OutputDataType { get; init; }

    public string Name { get; init; }

    public string SourceCode { get; init; }

    public Guid LastModificationId { get; init; }

    public Guid ModificationLabel { get; init; }

    public override int Discriminator => 1;

    public ExportedFunctionStoreModel()
    {
    }

    /// <summary>
    /// Copies all eight properties by reference, so the arrays are shared with the source.
    /// </summary>
    public ExportedFunctionStoreModel(ExportedFunctionStoreModel other)
    {
        FunctionId = other.FunctionId;
        InputNames = other.InputNames;
        InputDataTypes = other.InputDataTypes;
        OutputDataType = other.OutputDataType;
        Name = other.Name;
        SourceCode = other.SourceCode;
        LastModificationId = other.LastModificationId;
        ModificationLabel = other.ModificationLabel;
    }
}

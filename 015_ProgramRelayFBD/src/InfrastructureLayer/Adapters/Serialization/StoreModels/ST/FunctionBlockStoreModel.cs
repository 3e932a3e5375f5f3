/*
 * Full storable form of a function block: id, name, password, input and output signatures, source
 * code, local variables, nested block instances, array ranges, modification ids and creation time.
 * Each list-like part is kept as separate arrays of names, type codes and indexes rather than as
 * objects. The second constructor copies another instance field by field.
 */
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

public sealed class FunctionBlockStoreModel : BaseProgramElementStoreModel
{
    #region Properties

    public Guid Id { get; init; }

    public string? Name { get; init; }

    public string? Password { get; init; }

    #region Input

    public string[]? InputNames { get; init; }

    public int[]? InputDataTypes { get; init; }

    public int[]? InputVariableIndexes { get; init; }

    public ArrayRangesStoreModel[]? InputArrayRanges { get; init; }

    #endregion

    #region Output

    public string[]? OutputNames { get; init; }

    public int[]? OutputDataTypes { get; init; }

    public int[]? OutputVariableIndexes { get; init; }

    public ArrayRangesStoreModel[]? OutputArrayRanges { get; init; }

    #endregion

    public string? SourceCode { get; init; }

    public Guid LastModificationId { get; init; }

    #region Variables

    /// <summary>
    /// Variable attributes are split into parallel nullable arrays of storage type codes, data type
    /// codes, names, default values and indexes.
    /// </summary>
    public int[]? VariableStorageTypes { get; init; }

    public int[]? VariableDataTypes { get; init; }

    public string[]? VariableNames { get; init; }

    public string[]? DefaultValues { get; init; }

    public int[]? VariableIndexes { get; init; }

    #endregion

    #region FB instances

    /// <summary>
    /// Kept beside FbInstanceIndexes as a second array; nothing here checks that the two arrays
    /// have the same length.
    /// </summary>
    public FunctionBlockInstanceStoreModel[]? FbInstances { get; init; }

    public int[]? FbInstanceIndexes { get; init; }

    #endregion

    public ArrayRangesStoreModel[]? ArrayRanges { get; init; }

    public Guid ModificationLabel { get; init; }

    public DateTime? CreationDateTime { get; init; }

    #endregion

    #region BaseProjectElementStoreModel members

    /// <summary>
    /// Uses 2 in the program element hierarchy, where functions use 1; this is separate from the
    /// metadata models' numbering.
    /// </summary>
    public override int Discriminator => 2;

    #endregion

    #region Constructors

    public FunctionBlockStoreModel()
    {
    }
    #pragma warning disable CS8618
    public FunctionBlockStoreModel(FunctionBlockStoreModel other)
    #pragma warning restore CS8618
    {
        this.Name = other.Name;
        this.Password = other.Password;
        this.ModificationLabel = other.ModificationLabel;
        this.ArrayRanges = other.ArrayRanges;
        this.LastModificationId = other.LastModificationId;
        this.VariableStorageTypes = other.VariableStorageTypes;
        this.VariableDataTypes = other.VariableDataTypes;
        this.SourceCode = other.SourceCode;
        this.DefaultValues = other.DefaultValues;
        this.FbInstanceIndexes = other.FbInstanceIndexes;
        this.FbInstances = other.FbInstances;
        this.Id = other.Id;
        this.InputDataTypes = other.InputDataTypes;
        this.InputNames = other.InputNames;
        this.InputVariableIndexes = other.InputVariableIndexes;
        this.InputArrayRanges = other.InputArrayRanges;
        this.OutputDataTypes = other.OutputDataTypes;
        this.OutputNames = other.OutputNames;
        this.OutputVariableIndexes = other.OutputVariableIndexes;
        this.OutputArrayRanges = other.OutputArrayRanges;
        this.VariableIndexes = other.VariableIndexes;
        this.VariableNames = other.VariableNames;
        this.CreationDateTime = other.CreationDateTime;
    }

    #endregion
}

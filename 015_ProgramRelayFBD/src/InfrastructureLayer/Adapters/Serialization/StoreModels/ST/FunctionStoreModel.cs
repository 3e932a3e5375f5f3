/*
 * Storable form of a function: id, input names, type codes and ranges, one output type and range,
 * name, source code, modification ids, creation time and password. The second constructor copies
 * another instance.
 */
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

public class FunctionStoreModel : BaseProgramElementStoreModel
{
    #region Properties

    public Guid FunctionId { get; init; }

    public string[]? InputNames { get; init; }

    public int[]? InputDataTypes { get; init; }

    public ArrayRangesStoreModel[]? InputArrayRanges { get; init; }

    /// <summary>
    /// Only one output is kept, so its type and range are single fields, unlike the function block
    /// model.
    /// </summary>
    public int OutputDataType { get; init; }

    public ArrayRangesStoreModel? OutputArrayRanges { get; init; }

    public string? Name { get; init; }

    public string? SourceCode { get; init; }

    public Guid LastModificationId { get; init; }

    public Guid ModificationLabel { get; init; }

    public DateTime? CreationDateTime { get; init; }

    public string? Password { get; init; }

    #endregion

    #region BaseProjectElementStoreModel members

    /// <summary>
    /// Uses 1 among program elements; the function block uses 2, and the encrypted forms use 3 and
    /// 4.
    /// </summary>
    public override int Discriminator => 1;

    #endregion

    #region Constructors

    public FunctionStoreModel()
    {
    }
    #pragma warning disable CS8618
    /// <summary>
    /// Copies all 12 properties; arrays and range objects are shared by reference with the source
    /// rather than cloned.
    /// </summary>
    public FunctionStoreModel(FunctionStoreModel other)
    #pragma warning restore CS8618
    {
        this.FunctionId = other.FunctionId;
        this.InputNames = other.InputNames;
        this.InputDataTypes = other.InputDataTypes;
        this.InputArrayRanges = other.InputArrayRanges;
        this.OutputDataType = other.OutputDataType;
        this.OutputArrayRanges = other.OutputArrayRanges;
        this.Name = other.Name;
        this.SourceCode = other.SourceCode;
        this.LastModificationId = other.LastModificationId;
        this.ModificationLabel = other.ModificationLabel;
        this.CreationDateTime = other.CreationDateTime;
        this.Password = other.Password;
    }

    #endregion
}

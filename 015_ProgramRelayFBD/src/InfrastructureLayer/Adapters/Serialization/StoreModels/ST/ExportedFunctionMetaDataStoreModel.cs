/*
 * Export description of a function for storage. It matches the function block export, except that
 * the output is a single name, display name, type and range rather than arrays.
 */
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

using System.Drawing;

public class ExportedFunctionMetaDataStoreModel
{
    public required Image Screenshot { get; init; }

    public required FunctionMetaDataStoreModel MetaData { get; init; }

    public required Guid ModificationLabel { get; init; }

    #region Properties

    public required string? Name { get; init; }

    /// <summary>
    /// Required means the initializer must assign it, but null is still an allowed value.
    /// </summary>
    public required string[]? Tags { get; init; }

    public DateTime? CreationDateTime { get; init; }
    public required DateTime ModificationDateTime { get; init; } = DateTime.UtcNow;

    public required bool HasPassword { get; init; }
    
    public string[]? InputVariableNames { get; init; }

    public string[]? InputVariableDisplayNames { get; init; }

    public int[]? InputVariableTypes { get; init; }

    public ArrayRangesStoreModel[]? InputArrayRanges { get; init; }

    public string? OutputName { get; init; }

    public string? OutputDisplayName { get; init; }

    /// <summary>
    /// The data type is kept as a plain int, so no enum check happens here.
    /// </summary>
    public int OutputType { get; init; }

    public ArrayRangesStoreModel? OutputArrayRanges { get; init; }

    #endregion
}

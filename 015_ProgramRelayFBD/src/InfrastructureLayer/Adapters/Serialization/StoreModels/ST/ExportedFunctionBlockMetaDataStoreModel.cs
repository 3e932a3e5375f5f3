/*
 * Describes an exported function block for storage: a screenshot, its metadata model, a
 * modification label, name, tags, timestamps, a password flag, and separate arrays describing the
 * input and output variables. Outputs are kept as arrays here, while the function export keeps a
 * single output.
 */
using System;
using System.Drawing;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

public class ExportedFunctionBlockMetaDataStoreModel
{
    public required Image Screenshot { get; init; }

    public required FunctionBlockMetaDataStoreModel MetaData { get; init; }
    public required Guid ModificationLabel { get; init; }

    #region Properties

    public required string? Name { get; init; }

    public required string[]? Tags { get; init; }

    public DateTime? CreationDateTime { get; init; }
    /// <summary>
    /// Because the property is required, an object initializer must set it, and that value replaces
    /// the UtcNow default.
    /// </summary>
    public required DateTime ModificationDateTime { get; init; } = DateTime.UtcNow;

    public required bool HasPassword { get; init; }
    
    public string[]? InputVariableNames { get; init; }

    public string[]? InputVariableDisplayNames { get; init; }

    public int[]? InputVariableTypes { get; init; }

    public ArrayRangesStoreModel[]? InputArrayRanges { get; init; }

    public string[]? OutputVariableNames { get; init; }

    public string[]? OutputVariableDisplayNames { get; init; }

    public int[]? OutputVariableTypes { get; init; }

    public ArrayRangesStoreModel[]? OutputArrayRanges { get; init; }

    #endregion
}

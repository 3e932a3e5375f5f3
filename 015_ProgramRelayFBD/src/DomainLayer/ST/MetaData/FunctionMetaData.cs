/*
 * Value object that pairs a function's unique id with its metadata and a description of the
 * function's output. All three parts take part in equality. The copy constructor chains to the
 * main constructor, so both paths set the same fields.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST.MetaData;

public sealed class FunctionMetaData : ValueObject<FunctionMetaData>
{
    public Guid FunctionUniqueId { get; init; }
    public string OutputDescription { get; init; }
    public MetaData MetaData { get; init; }

    public FunctionMetaData(Guid functionUniqueId, MetaData metaData, string outputDescription)
    {
        FunctionUniqueId = functionUniqueId;
        MetaData = metaData;
        OutputDescription = outputDescription;
    }

    public FunctionMetaData(FunctionMetaData other) : this(
        other.FunctionUniqueId,
        other.MetaData,
        other.OutputDescription)
    {
    }

    protected override IEnumerable<object> GetEqualityAttributes()
    {
        yield return FunctionUniqueId;
        yield return MetaData;
        yield return OutputDescription;
    }

    /// <summary>
    /// The output description is left out of this text even though it takes part in equality, so
    /// two unequal values can print identically.
    /// </summary>
    public override string ToString()
    {
        return $"{nameof(FunctionMetaData)} [{nameof(FunctionUniqueId)}={FunctionUniqueId}, {nameof(MetaData)}={MetaData}]";
    }
}

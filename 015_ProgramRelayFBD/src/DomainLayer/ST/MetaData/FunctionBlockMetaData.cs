/*
 * Value object that ties a function block's unique id to its metadata. Equality compares both
 * parts. The copy constructor together with the init setters lets a caller clone a value with one
 * part replaced.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST.MetaData;

public sealed class FunctionBlockMetaData : ValueObject<FunctionBlockMetaData>
{
    public Guid FunctionBlockUniqueId { get; init; }
    public MetaData MetaData { get; init; }

    public FunctionBlockMetaData(Guid functionBlockUniqueId, MetaData metaData)
    {
        FunctionBlockUniqueId = functionBlockUniqueId;
        MetaData = metaData;
    }

    public FunctionBlockMetaData(FunctionBlockMetaData other)
    {
        FunctionBlockUniqueId = other.FunctionBlockUniqueId;
        MetaData = other.MetaData;
    }

    /// <summary>
    /// The metadata part compares by MetaData's own value equality, which also covers its
    /// variables.
    /// </summary>
    protected override IEnumerable<object> GetEqualityAttributes()
    {
        yield return FunctionBlockUniqueId;
        yield return MetaData;
    }
}

/*
 * Describes a function's return value: one of five accepted VariableType values, with no array
 * range for a scalar or exactly one for an array. The scalar constructor, AsArray and the snapshot
 * constructor all pass through the private constructor's checks, and CreateSnapshot produces the
 * matching FunctionOutputSnapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ST;

public sealed class FunctionOutput : ValueObject<FunctionOutput>
{
    
    public VariableType DataType { get; }
    public IReadOnlyList<ArrayRange> ArrayRanges { get; }

    private FunctionOutput(VariableType dataType, IReadOnlyList<ArrayRange> ranges)
    {
        if (dataType != VariableType.Sint173
            && dataType != VariableType.Real163
            && dataType != VariableType.Sint8Intdev
            && dataType != VariableType.Sint16Intdev
            && dataType != VariableType.Sint32Intdev)
            throw new ArgumentException(nameof(dataType));
        // Two or more ranges throw here; AsArray has already refused an empty list, so its results
        // always hold exactly one range.
        if (ranges.Count > 1) throw new ArgumentOutOfRangeException(nameof(ranges));

        DataType = dataType;
        ArrayRanges = ranges;
    }

    public FunctionOutput(VariableType dataType) : this(dataType, Array.Empty<ArrayRange>())
    {
    }

    public FunctionOutput(FunctionOutputSnapshot snapshot)
        : this(snapshot.DataType, snapshot.ArrayRanges)
    { }

    public static FunctionOutput AsArray(IEnumerable<ArrayRange> ranges, VariableType dataType)
    {
        var rangeArray = ranges.ToArray();
        if (rangeArray.Length == 0) throw new ArgumentOutOfRangeException(nameof(ranges));
        return new FunctionOutput(dataType, rangeArray);
    }

    internal FunctionOutputSnapshot CreateSnapshot()
    {
        return new FunctionOutputSnapshot(DataType, ArrayRanges);
    }
    
    /// <summary>
    /// With no name or index, equality rests on ranges and type alone, so two functions that each
    /// return a Sint173 scalar compare equal.
    /// </summary>
    protected override IEnumerable<object> GetEqualityAttributes()
    {
        foreach (var arrayRange in ArrayRanges) yield return arrayRange;
        yield return DataType;
    }
}

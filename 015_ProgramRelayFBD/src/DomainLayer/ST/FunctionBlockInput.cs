/*
 * Describes one input of a function block: a name, one of five accepted VariableType values, a
 * non-negative variable index, and either no array range for a scalar or exactly one for an array.
 * The scalar constructor, AsArray and the snapshot constructor all pass through the private
 * constructor's checks, and CreateSnapshot produces the matching FunctionBlockInputSnapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ST;

public class FunctionBlockInput : ValueObject<FunctionBlockInput>
{
    public string Name { get; }
    public VariableType DataType { get; }
    public int VariableIndex { get; }
    public IReadOnlyList<ArrayRange> ArrayRanges { get; }

    private FunctionBlockInput(string name, VariableType dataType, int variableIndex,
        IReadOnlyList<ArrayRange> ranges)
    {
        // The index is checked before the type, so index -1 with a rejected type throws
        // ArgumentOutOfRangeException, not ArgumentException.
        if (variableIndex < 0) throw new ArgumentOutOfRangeException(nameof(variableIndex));
        if (dataType != VariableType.Sint173
            && dataType != VariableType.Real163
            && dataType != VariableType.Sint8Intdev
            && dataType != VariableType.Sint16Intdev
            && dataType != VariableType.Sint32Intdev)
            throw new ArgumentException(nameof(dataType));
        // Limits arrays to one range; AsArray with two ranges passes its own non-empty check and
        // then fails here.
        if (ranges.Count > 1)
            throw new ArgumentOutOfRangeException(nameof(ranges));

        Name = name;
        DataType = dataType;
        VariableIndex = variableIndex;
        ArrayRanges = ranges;
    }

    public FunctionBlockInput(string name, VariableType dataType, int variableIndex)
        : this(name, dataType, variableIndex, Array.Empty<ArrayRange>())
    { }

    public FunctionBlockInput(FunctionBlockInputSnapshot snapshot)
        : this(snapshot.Name, snapshot.DataType, snapshot.VariableIndex, snapshot.ArrayRanges)
    { }

    public static FunctionBlockInput AsArray(IEnumerable<ArrayRange> ranges, string name, VariableType dataType,
        int variableIndex)
    {
        // ToArray copies the caller's sequence once, so later changes to that sequence do not
        // reach the stored ranges.
        var rangeArray = ranges.ToArray();
        if (rangeArray.Length == 0) throw new ArgumentOutOfRangeException(nameof(ranges));
        return new FunctionBlockInput(name, dataType, variableIndex, rangeArray);
    }

    internal FunctionBlockInputSnapshot CreateSnapshot()
    {
        return new FunctionBlockInputSnapshot(Name, DataType, VariableIndex, ArrayRanges);
    }

    /// <summary>
    /// Ranges are yielded first and only when present, so a scalar and an array input with
    /// otherwise equal fields give sequences of different length.
    /// </summary>
    protected override IEnumerable<object> GetEqualityAttributes()
    {
        foreach(var arrayRange in ArrayRanges) yield return arrayRange;
        yield return VariableIndex;
        yield return Name;
        yield return DataType;
    }
}

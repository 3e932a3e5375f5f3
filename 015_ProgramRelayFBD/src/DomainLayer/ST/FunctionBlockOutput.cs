/*
 * Describes one output of a function block with the same shape and rules as FunctionBlockInput: a
 * name, one of five accepted VariableType values, a non-negative index, and zero ranges for a
 * scalar or one for an array. AsArray, the scalar constructor and the snapshot constructor all go
 * through the private constructor, and CreateSnapshot produces the matching
 * FunctionBlockOutputSnapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ST;

public sealed class FunctionBlockOutput : ValueObject<FunctionBlockOutput>
{
    public string Name { get; }
    public VariableType DataType { get; }
    public int VariableIndex { get; }
    public IReadOnlyList<ArrayRange> ArrayRanges { get; }

    private FunctionBlockOutput(string name, VariableType dataType, int variableIndex, IReadOnlyList<ArrayRange> ranges)
    {
        // The type is checked before the index here, the reverse of FunctionBlockInput, so index
        // -1 with a rejected type throws ArgumentException.
        if (dataType != VariableType.Sint173
            && dataType != VariableType.Real163
            && dataType != VariableType.Sint8Intdev
            && dataType != VariableType.Sint16Intdev
            && dataType != VariableType.Sint32Intdev)
            throw new ArgumentException(nameof(dataType));
        if (variableIndex < 0) throw new ArgumentOutOfRangeException(nameof(variableIndex));
        if (ranges.Count > 1) throw new ArgumentOutOfRangeException(nameof(ranges));
        Name = name;
        DataType = dataType;
        VariableIndex = variableIndex;
        ArrayRanges = ranges;
    }

    public FunctionBlockOutput(string name, VariableType dataType, int variableIndex)
        : this(name, dataType, variableIndex, Array.Empty<ArrayRange>())
    { }

    public FunctionBlockOutput(FunctionBlockOutputSnapshot snapshot)
        : this(snapshot.Name, snapshot.DataType, snapshot.VariableIndex, snapshot.ArrayRanges)
    { }

    public static FunctionBlockOutput AsArray(IEnumerable<ArrayRange> ranges, string name, VariableType dataType,
        int variableIndex)
    {
        // ToArray copies the caller's sequence once; this check refuses an empty sequence, and the
        // constructor refuses more than one range.
        var rangeArray = ranges.ToArray();
        if (rangeArray.Length == 0) throw new ArgumentOutOfRangeException(nameof(ranges));
        return new FunctionBlockOutput(name, dataType, variableIndex, rangeArray);
    }

    internal FunctionBlockOutputSnapshot CreateSnapshot()
    {
        return new FunctionBlockOutputSnapshot(Name, DataType, VariableIndex, ArrayRanges);
    }

    /// <summary>
    /// Range entries come first in the equality sequence, followed by index, name and type.
    /// </summary>
    protected override IEnumerable<object> GetEqualityAttributes()
    {
        foreach (var arrayRange in ArrayRanges) yield return arrayRange;
        yield return VariableIndex;
        yield return Name;
        yield return DataType;
    }
}

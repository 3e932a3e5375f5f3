/*
 * Carries a function output's type and ranges with no checks; FunctionOutput.CreateSnapshot fills
 * it, and the FunctionOutput snapshot constructor turns it back.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ST;

public sealed class FunctionOutputSnapshot
{
    public VariableType DataType { get; }
    public IReadOnlyList<ArrayRange> ArrayRanges { get; }

    public FunctionOutputSnapshot(VariableType dataType, IReadOnlyList<ArrayRange> ranges)
    {
        DataType = dataType;
        ArrayRanges = ranges;
    }
}

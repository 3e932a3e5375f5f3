/*
 * Carries an input's fields with no checks; FunctionBlockInput.CreateSnapshot fills it, and the
 * FunctionBlockInput snapshot constructor runs every check again and keeps the range list as
 * given, without copying it.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ST;

public sealed class FunctionBlockInputSnapshot
{
    public string Name { get; }
    public VariableType DataType { get; }
    public int VariableIndex { get; }
    public IReadOnlyList<ArrayRange> ArrayRanges { get; }

    public FunctionBlockInputSnapshot(string name, VariableType dataType, int variableIndex,
        IReadOnlyList<ArrayRange> arrayRanges)
    {
        Name = name;
        DataType = dataType;
        VariableIndex = variableIndex;
        ArrayRanges = arrayRanges;
    }
}

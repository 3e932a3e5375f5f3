/*
 * Carries an output's fields with no checks; FunctionBlockOutput.CreateSnapshot fills it, and the
 * FunctionBlockOutput snapshot constructor applies every check again on the way back. Unlike the
 * input snapshot, it is not sealed.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ST;

public class FunctionBlockOutputSnapshot
{
    public string Name { get; }
    public VariableType DataType { get; }
    public int VariableIndex { get; }
    public IReadOnlyList<ArrayRange> ArrayRanges { get; }

    public FunctionBlockOutputSnapshot(string name, VariableType dataType, int variableIndex,
        IReadOnlyList<ArrayRange> arrayRanges)
    {
        Name = name;
        DataType = dataType;
        VariableIndex = variableIndex;
        ArrayRanges = arrayRanges;
    }
}

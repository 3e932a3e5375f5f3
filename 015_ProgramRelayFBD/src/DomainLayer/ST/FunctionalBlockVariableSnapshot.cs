/*
 * Bundles a VariableSnapshot, an untyped default value and its array ranges with no checks, for
 * use in FunctionBlockSnapshot.VariableSnapshots; every reference is stored as passed.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.ST;

public sealed class FunctionalBlockVariableSnapshot
{
    public VariableSnapshot Variable { get; }
    public object DefaultValue { get; }
    public IReadOnlyList<ArrayRange> ArrayRanges { get; }

    public FunctionalBlockVariableSnapshot(VariableSnapshot variableSnapshot,
        object defaultValue, IReadOnlyList<ArrayRange> ranges)
    {
        Variable = variableSnapshot;
        DefaultValue = defaultValue;
        ArrayRanges = ranges;
    }
}

/*
 * Plain data holder for an input's name, type and ranges, with no validation; the rules apply only
 * when an Input is built from it.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class InputSnapshot
    {
        public InputSnapshot(string name, VariableType dataType, IReadOnlyList<ArrayRange> ranges)
        {
            Name = name;
            DataType = dataType;
            ArrayRanges = ranges;
        }

        public string Name { get; }

        public VariableType DataType { get; }

        public IReadOnlyList<ArrayRange> ArrayRanges { get; }
    }
}

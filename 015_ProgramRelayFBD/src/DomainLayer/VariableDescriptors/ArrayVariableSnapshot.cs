/*
 * An immutable record of an array variable's state, used by ArrayVariableInfo to create and
 * restore a snapshot: the base variable snapshot, name, retain flag, data type and array shape.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors
{
    public sealed class ArrayVariableSnapshot
    {
        public VariableSnapshot VariableSnapshot { get; }

        public string Name { get; }

        public bool IsRetain { get; }

        public VariableType DataType { get; }

        public ArrayType ArrayType { get; }

        public ArrayVariableSnapshot(VariableSnapshot variableSnapshot, string name, bool isRetain, VariableType dataType, ArrayType arrayType)
        {
            VariableSnapshot = variableSnapshot;
            Name = name;
            IsRetain = isRetain;
            DataType = dataType;
            ArrayType = arrayType;
        }
    }
}

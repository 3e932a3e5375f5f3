/*
 * Holds a standard variable's state in an immutable object: the common VariableSnapshot plus its
 * name, retain flag and data type, all set once in the constructor.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors
{
    public sealed class StandardVariableSnapshot
    {
        public StandardVariableSnapshot(VariableSnapshot variableSnapshot, string name, bool isRetain, VariableType dataType)
        {
            VariableSnapshot = variableSnapshot;
            Name = name;
            IsRetain = isRetain;
            DataType = dataType;
        }

        public VariableSnapshot VariableSnapshot { get; }

        public string Name { get; }

        public bool IsRetain { get; }

        public VariableType DataType { get; }
    }
}

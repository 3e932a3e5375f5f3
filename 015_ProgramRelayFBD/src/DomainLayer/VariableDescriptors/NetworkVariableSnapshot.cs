/*
 * Holds a network variable's state in an immutable object: the common VariableSnapshot plus the
 * variable model id, data type and retain flag. All of these are set once in the constructor
 * without validation.
 */
using System;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors
{
    public sealed class NetworkVariableSnapshot
    {
        public VariableSnapshot VariableSnapshot { get; }
        public VariableType DataType { get; }
        public Guid VariableModelUId { get; }
        public bool IsRetain { get; }

        public NetworkVariableSnapshot(VariableSnapshot variableSnapshot, Guid variableModelUId, VariableType dataType, bool isRetain)
        {
            VariableSnapshot = variableSnapshot;
            VariableModelUId = variableModelUId;
            DataType = dataType;
            IsRetain = isRetain;
        }
    }
}

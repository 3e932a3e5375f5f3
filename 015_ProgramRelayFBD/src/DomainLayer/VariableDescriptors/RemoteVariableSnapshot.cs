/*
 * Holds a remote variable's state in an immutable object: the common VariableSnapshot, the
 * variable model id, the data type and the name of its device group. All are set once in the
 * constructor without checks.
 */
using System;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors
{
    public sealed class RemoteVariableSnapshot
    {
        public RemoteVariableSnapshot(VariableSnapshot variableSnapshot, Guid variableModelUId, VariableType dataType, string deviceGroupName)
        {
            VariableSnapshot = variableSnapshot;
            VariableModelUId = variableModelUId;
            DataType = dataType;
            DeviceGroupName = deviceGroupName;
        }

        public VariableSnapshot VariableSnapshot { get; }

        public VariableType DataType { get; }

        public Guid VariableModelUId { get; }

        public string DeviceGroupName { get; }
    }
}

/*
 * Takes a NodeThatDescribeVariable and a container reference and returns a
 * NodeThatDescribeVariable.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IUpdateNodeThatDescribeVariableService
{
    /// <summary>
    /// Keep the returned node; the signature does not promise that the argument itself is changed.
    /// </summary>
    NodeThatDescribeVariable UpdateByReferenceFromContainer(NodeThatDescribeVariable node,
        VariableReferenceFromContainer reference);
}

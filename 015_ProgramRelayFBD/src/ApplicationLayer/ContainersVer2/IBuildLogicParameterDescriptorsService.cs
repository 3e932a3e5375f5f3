/*
 * Builds parameter descriptors for logic-container variables, either from a node that describes a
 * variable or from a variable with its channel number, value text and limits. The input-side node
 * variants also take the container references to the variable, while the output-side ones take
 * only the node and the variable's unique id.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface IBuildLogicParameterDescriptorsService
    {
        void BuildByNetworkInputVariableNode(NodeThatDescribeVariable networkInputVariableNode,
            IEnumerable<VariableReferenceFromContainer> referenceFromContainers, System.Guid variableUniqueId);
        void BuildByNetworkOutputVariableNode(NodeThatDescribeVariable networkInputVariableNode, System.Guid variableUniqueId);
        void BuildByInputVariableNode(NodeThatDescribeVariable inputVariableNode,
            IEnumerable<VariableReferenceFromContainer> referenceFromContainers, System.Guid variableUniqueId);
        void BuildByOutputVariable(NodeThatDescribeVariable nodeThatDescribeVariable, System.Guid variableUniqueId);
        void BuildByRemoteNetworkInputVariableNode(NodeThatDescribeVariable remoteNetworkInputVariableNode,
            IEnumerable<VariableReferenceFromContainer> referenceFromContainers, System.Guid variableUniqueId);
        /// <summary>
        /// These overloads take a BaseVariable with an explicit channel number, value text, and an
        /// untyped minimum and maximum in place of a node.
        /// </summary>
        void BuildByInputVariable(BaseVariable variable, int inputNumber, string nodeValue, object minValue, object maxValue);
        void BuildByOutputVariable(BaseVariable variable, int outputNumber, string nodeValue, object minValue, object maxValue);
    }
}

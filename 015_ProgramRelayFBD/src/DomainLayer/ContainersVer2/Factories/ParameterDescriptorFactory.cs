/*
 * Builds ParameterDescriptor objects from three description items: a property node passed in, a
 * DESCRIPTOR node made here, and a parameter node that NodeFactory builds from the variable
 * address and the opening attributes of the other two. Create is the common core. The three
 * CreateBy methods call it with fields of a NodeThatDescribeVariable and then apply further
 * settings, and they differ in which ones. The network builder sets the Modbus register, string
 * index, custom attributes, mapping type and retain. The plain builder sets retain only for
 * inputs. The remote builder sets the Modbus register but neither retain nor attributes.
 */
using System.Collections.Generic;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.DeviceContainersVer2.Services;
using Enumerable = System.Linq.Enumerable;
using CustomAttributes = Jalmenex.DeviceContainersVer2.ValueObjects.CustomAttributes;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Factories
{
    /// <summary>
    /// factory that create 'ParameterDescriptor' and 'ParameterDescriptorNode'
    /// </summary>
    internal sealed class ParameterDescriptorFactory
    {
        /// <summary>
        /// create 'ParameterDescriptor'
        /// </summary>
        /// <param name="variableAddress"></param>
        /// <param name="nodeValue"></param>
        /// <param name="propertyNode"></param>
        /// <param name="uniqueId"></param>
        /// <param name="descriptorName"></param>
        /// <returns></returns>
        public ParameterDescriptor Create(
            int variableAddress,
            string nodeValue,
            DescriptionItem propertyNode,
            int uniqueId,
            string descriptorName = null)
        {
            // The descriptor node's opening attribute is the node value with DES_ in front, so
            // node value Temp gives DES_Temp; the unique id is passed on as decimal text.
            var descriptorNode = CreateDescriptorNode("DES_" + nodeValue, uniqueId.ToString(), descriptorName);

            // Convert.ToUInt16 throws OverflowException for an address below 0 or above 65535, so
            // variable addresses must fit in an unsigned 16-bit value.
            var parameterNode = NodeFactory.Create(
                nodeValue,
                System.Convert.ToUInt16(variableAddress),
                propertyNode.OpeningAttributes,
                descriptorNode.OpeningAttributes);
            
            // The descriptor is built only after both helper nodes exist, because the parameter
            // node embeds their opening attributes.
            return new ParameterDescriptor(parameterNode, propertyNode, descriptorNode);
        }

        /// <summary>
        /// create 'ParameterDescriptor' by node that describe network variable
        /// </summary>
        /// <param name="nodeThatDescribeVariable"></param>
        /// <param name="propertyNode"></param>
        /// <param name="uniqueId"></param>
        /// <returns></returns>
        public ParameterDescriptor CreateByNodeThatDescribeNetworkVariable(
            NodeThatDescribeVariable nodeThatDescribeVariable,
            DescriptionItem propertyNode,
            int uniqueId)
        {
            // Unlike the other two builders, this one always quotes the name. A null VariableName
            // therefore becomes a name made of just two quote characters, and the descriptor node
            // always receives a language-keyed name entry.
            var parameterDescriptor = Create(
                nodeThatDescribeVariable.VariableAddress,
                nodeThatDescribeVariable.NodeValue,
                propertyNode,
                uniqueId,
                '\"' + nodeThatDescribeVariable.VariableName + '\"');

            // A negative register is skipped and leaves SetModbusRegister uncalled; zero and above
            // are applied.
            if (nodeThatDescribeVariable.ModbusRegister >= 0)
            {
                parameterDescriptor.SetModbusRegister(nodeThatDescribeVariable.ModbusRegister);
            }

            // DefaultValue is an object and is stored as its ToString text; null skips the call.
            if (nodeThatDescribeVariable.DefaultValue != null)
            {
                parameterDescriptor.SetDefaultValue(nodeThatDescribeVariable.DefaultValue.ToString());
            }

            // StringIndex is nullable, and only a present value is written, as decimal text.
            if (nodeThatDescribeVariable.StringIndex.HasValue)
            {
                parameterDescriptor.SetStringIndex(nodeThatDescribeVariable.StringIndex.Value.ToString());
            }

            parameterDescriptor.SetMinMaxValues(nodeThatDescribeVariable.MinValue, nodeThatDescribeVariable.MaxValue);
            // The attribute set comes from the visibility, read-only and archivable flags and is
            // joined into one value; if no flag applies, an empty sequence is joined.
            parameterDescriptor.SetCustomAttribute(CustomAttributes.Join(GetCustomAttributes(nodeThatDescribeVariable)));
            parameterDescriptor.SetMappingType(nodeThatDescribeVariable.MappingType);
            parameterDescriptor.SetIsRetain(nodeThatDescribeVariable.IsRetain);

            return parameterDescriptor;
        }

        /// <summary>
        /// create 'ParameterDescriptor' by node that describe variable
        /// </summary>
        /// <param name="nodeThatDescribeVariable"></param>
        /// <param name="propertyNode"></param>
        /// <param name="uniqueId"></param>
        /// <returns></returns>
        public ParameterDescriptor CreateByNodeThatDescribeVariable(
            NodeThatDescribeVariable nodeThatDescribeVariable,
            DescriptionItem propertyNode,
            int uniqueId)
        {
            // The name is quoted only when it is present, so a null name leaves the descriptor
            // node without a name entry.
            var parameterDescriptor = Create(
                nodeThatDescribeVariable.VariableAddress,
                nodeThatDescribeVariable.NodeValue,
                propertyNode,
                uniqueId,
                nodeThatDescribeVariable.VariableName != null
                    ? '\"' + nodeThatDescribeVariable.VariableName + '\"'
                    : null);

            if (nodeThatDescribeVariable.DefaultValue != null)
            {
                parameterDescriptor.SetDefaultValue(nodeThatDescribeVariable.DefaultValue.ToString());
            }

            // Retain is applied only to input variables; for outputs, SetIsRetain is not called.
            if (nodeThatDescribeVariable.IsInput)
            {
                parameterDescriptor.SetIsRetain(nodeThatDescribeVariable.IsRetain);
            }

            parameterDescriptor.SetMinMaxValues(nodeThatDescribeVariable.MinValue, nodeThatDescribeVariable.MaxValue);

            return parameterDescriptor;
        }

        /// <summary>
        /// create 'ParameterDescriptor' by node that describe remote network variable
        /// </summary>
        /// <param name="nodeThatDescribeVariable"></param>
        /// <param name="propertyNode"></param>
        /// <param name="uniqueId"></param>
        /// <returns></returns>
        public ParameterDescriptor CreateByNodeThatDescribeRemoteNetworkVariable(
            NodeThatDescribeVariable nodeThatDescribeVariable,
            DescriptionItem propertyNode,
            int uniqueId)
        {
            var parameterDescriptor = Create(
                nodeThatDescribeVariable.VariableAddress,
                nodeThatDescribeVariable.NodeValue,
                propertyNode,
                uniqueId,
                nodeThatDescribeVariable.VariableName != null
                    ? '\"' + nodeThatDescribeVariable.VariableName + '\"'
                    : null);

            // As in the network builder, a negative register is skipped.
            if (nodeThatDescribeVariable.ModbusRegister >= 0)
            {
                parameterDescriptor.SetModbusRegister(nodeThatDescribeVariable.ModbusRegister);
            }

            if (nodeThatDescribeVariable.DefaultValue != null)
            {
                parameterDescriptor.SetDefaultValue(nodeThatDescribeVariable.DefaultValue.ToString());
            }

            parameterDescriptor.SetMinMaxValues(nodeThatDescribeVariable.MinValue, nodeThatDescribeVariable.MaxValue);

            return parameterDescriptor;
        }

        #region DescriptorNode helper

        /// <summary>
        /// Creates 'descriptorItem'
        /// </summary>
        /// <param name="nodeAttribute">attribute of node</param>
        /// <param name="uniqueId">unique descriptor id</param>
        /// <param name="name">имя атрибута значения описатора</param>
        /// <returns>'descriptorItem'</returns>
        private static DescriptionItem CreateDescriptorNode(string nodeAttribute, string uniqueId,
            string name = null)
        {
            // The DESCRIPTOR item starts with just its opening attribute; the properties set below
            // are added to it.
            var parameterDescriptorNode = new DescriptionItem("DESCRIPTOR", null, null)
            {
                OpeningAttributes = nodeAttribute
            };
            if (name != null)
            {
                // The name is stored under M followed by the language value current at creation,
                // so descriptors made under different languages use different keys.
                parameterDescriptorNode.SetPropertyValue(
                    "M" + CurrentLanguageService.Instance.GetCurrentLanguageValue(), name);
            }

            // The unique id goes under the fixed key M0x0d, whatever the language.
            parameterDescriptorNode.SetPropertyValue("M0x0d", uniqueId);

            return parameterDescriptorNode;
        }

        #endregion

        #region CustomAttributes

        /// <summary>
        /// gets enumerable of 'CustomAttributes'
        /// </summary>
        /// <param name="node">node that describe variable</param>
        /// <returns>enumerable of 'CustomAttributes'</returns>
        internal static IEnumerable<CustomAttributes> GetCustomAttributes(NodeThatDescribeVariable node)
        {
            // Attributes are yielded lazily in a fixed order: Invisible when not visible, then
            // ReadOnlyByNetwork, then Archivable. For example, a hidden archivable node yields
            // Invisible and then Archivable.
            if (!node.IsVisible)
            {
                yield return CustomAttributes.Invisible;
            }

            if (node.IsReadonly)
            {
                yield return CustomAttributes.ReadOnlyByNetwork;
            }

            if (node.IsArchivable)
            {
                yield return CustomAttributes.Archivable;
            }
        }

        #endregion
    }
}

/*
 * Fills a description-item tree with the logic section for a device container. The caller's tree
 * must already hold a NODE_KAT node; PROPERTIES and DESCRIPTORS are found or created. All three
 * are cleared, then seeded with root entries. Inputs, outputs and network variables are then
 * appended in that order, so descriptor ids from the id manager follow that sequence. Each
 * variable gets a PROPERTY entry, which can be shared by variables with the same attributes. It
 * also gets its own DESCRIPTOR and a NODE under NODE_KAT that links both by their opening
 * attributes and carries the variable's address.
 */
namespace ProgramRelayFBD.DomainLayer.Compilers
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using ContainersVer2;
	using Models;
    using Jalmenex.DeviceContainersVer2;
	using Jalmenex.ProgrammableRelay;

	internal static class LogicDescriptionBuilder
    {
        internal static ICollection<DescriptionItem> BuildInputOutputNodes(this ICollection<DescriptionItem> tags, 
            IEnumerable<BaseVariableInfo> variableDescriptors, ProgramCode program, 
            DeviceDescription deviceDescription, VariableIdManager uniqueParameterIdManager, 
            ContainersVer2Compiler compiler)
        {
			// SingleOrDefault also throws if the tree holds more than one NODE_KAT node.
			var nodeCat = tags.GetNodes("NODE_KAT").SingleOrDefault();
			if (nodeCat == null)
            {
				throw new InvalidOperationException(string.Format(Properties.Resources.NodeNotFound, "NODE_KAT"));
            }
			// Clearing all three containers makes repeated builds replace, rather than duplicate,
			// earlier entries.
			nodeCat.Children.Clear();

			// A PROPERTIES node created here is added to tags, so its children are part of
			// the returned collection.
			var propertiesNode = tags.GetNodes("PROPERTIES").SingleOrDefault();
			if (propertiesNode == null)
			{
				propertiesNode = CreateDescriptionItem("PROPERTIES");
				tags.Add(propertiesNode);
			}
			propertiesNode.Children.Clear();
			propertiesNode.Children.Add(CreateDescriptionItem("PROPERTY", "ROOTNODE").SetPropertyValue("FULL_VALUE", "16"));

			var descriptorsNode = tags.GetNodes("DESCRIPTORS").SingleOrDefault();
			if (descriptorsNode == null)
			{
				descriptorsNode = CreateDescriptionItem("DESCRIPTORS");
				tags.Add(descriptorsNode);
			}
			descriptorsNode.Children.Clear();
			descriptorsNode.Children.Add(
				CreateDescriptionItem("DESCRIPTOR", "DES_ROOTNODE").
					SetPropertyValue("M0x82", "Логика").
					SetPropertyValue("M0x0d", "224000"));

			// Materialized once, so the three type filters below do not enumerate the caller's
			// sequence three times.
			var variableDescriptorsList = variableDescriptors.ToList();

            var inputVariableInfoList = variableDescriptorsList.OfType<InputVariableInfo>().ToList();
            if (inputVariableInfoList.Count > 0)
            {
				BuildInputs(inputVariableInfoList, program, uniqueParameterIdManager, compiler, 
                    GetDescriptionItem);
			}

            var outputVariableInfoList = variableDescriptorsList.OfType<OutputVariableInfo>().ToList();
            if (outputVariableInfoList.Count > 0)
            {
				BuildOutputs(outputVariableInfoList, program, uniqueParameterIdManager, 
                    compiler, GetDescriptionItem);
			}

			// Keyed by the info object itself, so the same info appearing twice throws
			// ArgumentException. The value is the program variable the network entry resolves to.
			var networkVariables = variableDescriptorsList.OfType<NetworkVariableInfo>().
                ToDictionary(item => item, item => item.GetRealVariable(program));
            if (networkVariables.Count > 0)
            {
				BuildNetworkVariables(networkVariables, uniqueParameterIdManager, GetDescriptionItem);
			}

            return tags;

            // Gives the builders access to the three containers captured above. Any other name
            // throws NotSupportedException.
            DescriptionItem GetDescriptionItem(string name)
			{
				switch (name)
				{
					case "NODE_KAT":
						return nodeCat;
					case "DESCRIPTORS":
						return descriptorsNode;
					case "PROPERTIES":
						return propertiesNode;
				}

				throw new NotSupportedException();
			}
        }

		private static void BuildNetworkVariables(IDictionary<NetworkVariableInfo, BaseVariable> networkVariables,
            VariableIdManager uniqueParameterIdManager, Func<string, DescriptionItem> getDescriptionItem)
		{
			var descriptorsNode = getDescriptionItem("DESCRIPTORS");
			var nodesNode = getDescriptionItem("NODE_KAT");
			var propertiesNode = getDescriptionItem("PROPERTIES");
			foreach (var item in networkVariables)
			{
				var key = item.Key;
				BaseVariable variable = item.Value;
				// The storage name comes from the register address: register 5 gives NET5,
				// PR_NET5, DES_NET5 and an M0x03 value of 0x0005.
				var storageName = $"NET{key.AddressRegister}";

				// Flash storage is passed as the input flag, so such a variable gets a writable
				// property.
				var propertyNode = propertiesNode.BuildPropertyNode($"PR_{storageName}",
					variable.Template.StorageType == StorageType.StorageFlash,
					variable.Template.ValueType);

				var descriptorNode = CreateDescriptionItem("DESCRIPTOR", "DES_" + storageName).
					SetPropertyValue("M0x82", key.NameVariable).
					SetPropertyValue("M0x03", string.Format("0x{0:X4}", key.AddressRegister)).
					SetPropertyValue("M0x06", GetDefaultValueAsString(key)).
					SetPropertyValue("M0x0d", uniqueParameterIdManager.GetNextVariableId().ToString());

				descriptorsNode.Children.Add(descriptorNode);
				// For a numeric address outside 0–65535, Convert.ToUInt16 throws
				// OverflowException.
				nodesNode.Children.Add(CreateNode(storageName, Convert.ToUInt16(variable.Address),
                    propertyNode.OpeningAttributes, descriptorNode.OpeningAttributes));
			}
		}

        /// <summary>
        /// Integer kinds become invariant unsigned text, so a negative default throws
        /// OverflowException. Floats use exponent format with the plus sign removed: 1.5 becomes
        /// "1.500000e+000" and then "1.500000e000", while 0.01 keeps its minus as "1.000000e-002".
        /// Any other type throws.
        /// </summary>
        private static string GetDefaultValueAsString(BaseVariableInfo variableInfo)
        {
            switch (variableInfo.TypeVariable)
            {
                case VariableType.VariableTypeChar:
                case VariableType.VariableTypeInteger:
                case VariableType.VariableTypeLong:
                    return Convert.ToUInt32(variableInfo.DefaultValue.Value).ToString(CultureInfo.InvariantCulture);
                case VariableType.VariableTypeFloat:
                    return Convert.ToSingle(variableInfo.DefaultValue.Value).
                        ToString("e", CultureInfo.InvariantCulture).
                        Replace("+", string.Empty);
                default:
                    throw new NotSupportedException();
            }
        }

        private static void BuildInputs(IEnumerable<InputVariableInfo> variableDescriptors, ProgramCode program, VariableIdManager uniqueParameterIdManager, ContainersVer2Compiler compiler, Func<string, DescriptionItem> getDescriptionItem)
        {
            // Counts groups, not raw entries, so the first distinct input is labelled with the
            // resource text plus 1, the second with 2, and so on.
            var orderNumber = 1;

            var descriptorsNode = getDescriptionItem("DESCRIPTORS");
            var nodesNode = getDescriptionItem("NODE_KAT");
            var propertiesNode = getDescriptionItem("PROPERTIES");

            var inputs = compiler.GetInputVariableWithContainerParameterEntries(variableDescriptors, program);
            // Entries that compare equal collapse into one group. The group size is passed as the
            // pin count, which sets the descriptor's maximum value.
            foreach (var inputsGroup in inputs.GroupBy(item => item))
			{
			    var entry = inputsGroup.Key;
			    var parameterName = "IN_" + entry.ParameterLocation.ParameterId;

			    VariableType variableType = entry.Variable.Template.ValueType;
                DescriptionItem propertyNode = propertiesNode.BuildPropertyNode("PR_" + parameterName, true, variableType);

                // Float inputs get no range at all. Other types get a minimum of 0 and a maximum
                // with one bit per pin.
                var minValue = variableType == VariableType.VariableTypeFloat ? 
                    (uint?)null : GetMinValue();
                var maxValue = variableType == VariableType.VariableTypeFloat ? 
                    (uint?) null : GetMaxValueByPinCount(inputsGroup.Count());

				var descriptorNode = CreateDescriptionItem("DESCRIPTOR", "DES_" + parameterName).
					SetPropertyValue("M0x82", Properties.Resources.String63 + orderNumber).
					SetPropertyValue("M0x0d", uniqueParameterIdManager.GetNextVariableId().ToString());
			    SetMinMaxValues(descriptorNode, minValue, maxValue);

                descriptorsNode.Children.Add(descriptorNode);
				nodesNode.Children.Add(CreateNode(parameterName, Convert.ToUInt16(entry.Variable.Address), propertyNode.OpeningAttributes, descriptorNode.OpeningAttributes));

                orderNumber++;
			}
        }

        private static void BuildOutputs(IEnumerable<OutputVariableInfo> outputVariableDescriptors, ProgramCode program, VariableIdManager uniqueParameterIdManager, ContainersVer2Compiler compiler, Func<string, DescriptionItem> getDescriptionItem)
        {
            // Mirrors the input builder, except that output properties are created read-only.
            var orderNumber = 1;

            var descriptorsNode = getDescriptionItem("DESCRIPTORS");
            var nodesNode = getDescriptionItem("NODE_KAT");
            var propertiesNode = getDescriptionItem("PROPERTIES");
            
            var outputs = compiler.GetOutputVariableWithContainerParameterEntries(outputVariableDescriptors, program);
			foreach (var outputsGroup in outputs.GroupBy(item => item))
			{
			    var entry = outputsGroup.Key;
			    var parameterName = "OUT_" + entry.ParameterLocation.ParameterId;
			    DescriptionItem propertyNode = propertiesNode.BuildPropertyNode("PR_" + parameterName, false, entry.Variable.Template.ValueType);

                var variableType = entry.Variable.Template.ValueType;
			    var minValue = variableType == VariableType.VariableTypeFloat 
			        ? (uint?) null 
			        : GetMinValue();
			    var maxValue = variableType == VariableType.VariableTypeFloat 
			        ? (uint?) null 
			        : GetMaxValueByPinCount(outputsGroup.Count());

                var descriptorNode = CreateDescriptionItem("DESCRIPTOR", "DES_" + parameterName).
                    SetPropertyValue("M0x82", Properties.Resources.String64 + orderNumber).
                    SetPropertyValue("M0x0d", uniqueParameterIdManager.GetNextVariableId().ToString());
                SetMinMaxValues(descriptorNode, minValue, maxValue);

                descriptorsNode.Children.Add(descriptorNode);
                nodesNode.Children.Add(CreateNode(parameterName, Convert.ToUInt16(entry.Variable.Address), propertyNode.OpeningAttributes, descriptorNode.OpeningAttributes));

                orderNumber++;
			}
        }

        /// <summary>
        /// Only present values are written, so float descriptors carry neither M0x07 nor M0x08.
        /// </summary>
        private static void SetMinMaxValues(DescriptionItem descriptorNode, uint? minValue, uint? maxValue)
        {
            if (minValue.HasValue)
            {
                descriptorNode.SetPropertyValue("M0x07", minValue.ToString());
            }
            if (maxValue.HasValue)
            {
                descriptorNode.SetPropertyValue("M0x08", maxValue.ToString());
            }
        }

        private static DescriptionItem CreateNode(string parameterName, 
            ushort address, 
            string propertyName, 
            string descriptorName)
        {
            return CreateDescriptionItem("NODE").
                SetPropertyValue("PROPERTY", propertyName).
                SetPropertyValue($"VALUE<0x{address:x4}>", parameterName).
                SetPropertyValue("DESCRIPTOR", descriptorName);
        }

        /// <summary>
        /// Returns a value with pinCount low bits set: 1 pin gives 1, and 3 pins give 1, then 3,
        /// then 7. Zero pins give 0. From 32 pins on, the result stays at uint.MaxValue, because
        /// the shift drops the top bit and the OR restores bit 0.
        /// </summary>
        private static uint GetMaxValueByPinCount(int pinCount)
        {
            if (pinCount == 0)
            {
                return 0;
            }

            uint maxValue = 1;

            for (var i = 1; i < pinCount; i++)
            {
                maxValue <<= 1;
                maxValue |= 1;
            }

            return maxValue;
        }

        private static uint GetMinValue()
        {
            return 0;
        }

        private static DescriptionItem BuildPropertyNode(this DescriptionItem propertiesNode, 
            string propertyName, 
            bool isInput, 
            VariableType variableType)
        {
            // Guards against being called on any node other than the PROPERTIES container.
            if (!string.Equals(propertiesNode.Tag, "PROPERTIES", StringComparison.Ordinal))
            {
                throw new InvalidOperationException();
            }

            var typeName = ConvertVariableTypeName(variableType);
            var size = ConvertVariableTypeSize(variableType);
            // If an existing property already matches these access flags, type and size, it is
            // reused. Many variables can then share one PROPERTY entry that keeps the name of
            // whichever variable created it first.
            var propertyNode = propertiesNode.Children.FindPropertyNode(
                readWriteIsEnabled: true, isInput: isInput, isOperative: true, isKomplexTypes: false,
                typeName: typeName, size: size);

            if (propertyNode != null)
			{
				return propertyNode;
			}

			// Every new property is readable and operative. Only the input flag decides whether it
			// is writable.
			propertyNode = CreateDescriptionItem("PROPERTY", propertyName).
				SetPropertyValue("READ", "YES").
				SetPropertyValue("WRITE", isInput ? "YES" : "NO").
				SetPropertyValue("OPERATIVE", "YES").
				SetPropertyValue("KOMPLEX_TYPES", "NO").
				SetPropertyValue("TYPE", typeName).
				SetPropertyValue("SIZE", size.ToString());

			propertiesNode.Children.Add(propertyNode);

			return propertyNode;
		}

		private static DescriptionItem CreateDescriptionItem(string tag, string openingAttribute = null)
		{
            // The opening attribute is the name that NODE entries use to reference this item.
            return new DescriptionItem(tag)
            {
                OpeningAttributes = openingAttribute
            };
		}

        /// <summary>
        /// Boolean maps to ENUM, and char, integer and long all map to UNSIGNED. The size switch
        /// below tells them apart (1, 2 and 4). Other types throw.
        /// </summary>
        private static string ConvertVariableTypeName(VariableType variableType)
        {
            switch (variableType)
            {
                case VariableType.VariableTypeBoolean: 
                    return "ENUM";
                case VariableType.VariableTypeChar:
                case VariableType.VariableTypeInteger:
                case VariableType.VariableTypeLong:
                    return "UNSIGNED";
                case VariableType.VariableTypeFloat:
                    return "FLOAT";
                default:
                    throw new NotSupportedException();
            }
        }

        private static int ConvertVariableTypeSize(VariableType variableType)
        {
            switch (variableType)
            {
                case VariableType.VariableTypeBoolean:
                case VariableType.VariableTypeChar:
                    return 1;

                case VariableType.VariableTypeFloat:
                case VariableType.VariableTypeLong:
                    return 4;

                case VariableType.VariableTypeInteger:
                    return 2;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}

/*
 * Turns program variables into parameter descriptors. Each descriptor is a NODE item that points
 * to a PROPERTY item, holding access flags, type name and size, and to a DESCRIPTOR item, holding
 * a quoted display name and a fresh id from the shared VariableIdManager. BuildByVariable uses the
 * descriptions stored for a variable info, or builds one, then resolves the real variable through
 * the program's generator. BuildInputByVariable and BuildOutputByVariable handle one variable with
 * a numbered name. All three end in CreateParameterDescriptor, which reuses a matching property
 * node from the caller's repository before making one. Each descriptor draws the next id, so call
 * order decides the ids.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.Properties;
using StorageType = Jalmenex.ProgrammableRelay.StorageType;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public sealed class BuildParameterDescriptorsService
    {
        private readonly VariableDescriptionRepository _variableDescriptionRepository;
        private readonly VariableIdManager _uniqueVariableIdManager;
        private readonly ProgramCode _program;
        private readonly IFindParameterTypeService _findParameterTypeService;


        public BuildParameterDescriptorsService(ProgramCode program, VariableDescriptionRepository variableDescriptionRepository,
            VariableIdManager uniqueVariableIdManager, IFindParameterTypeService findParameterTypeService)
        {
            _program = program;
            _variableDescriptionRepository = variableDescriptionRepository;
            _uniqueVariableIdManager = uniqueVariableIdManager;
            _findParameterTypeService = findParameterTypeService;
        }


        /// <summary>
        /// Runs lazily, so nothing happens until the result is enumerated, including id allocation.
        /// Enumerating it a second time draws new ids for the same descriptions.
        /// </summary>
        public IEnumerable<ParameterDescriptor> BuildByVariable(BaseVariableInfo variableInfo,
            ParameterDescriptionRepository parameterDescriptionRepository)
        {
            // Keeps only container-parameter references whose binding id equals this variable's
            // own UniqueId. When any exist, they alone decide the parameter type.
            var fromContainerParameters =
                variableInfo.GetReferences().OfType<VariableReferenceFromContainerParameter>().Where(
                    item => Equals(item.BindingVariableUniqueId, variableInfo.UniqueId)).ToList();

            // A null from the repository means no descriptions were registered for this info, so
            // one description is built from the info and used as a one-item sequence.
            var variableDescriptions = _variableDescriptionRepository.FindByVariableInfo(variableInfo) ??
                Enumerable.Repeat(CreateVariableDescription(variableInfo), 1);

            foreach (var description in variableDescriptions)
            {
                var variable = _program.Generator.GetVariable(description.VariableId);

                // With container references, each is mapped to a parameter type and the one with
                // the largest size is used. Otherwise the type follows the value type of the
                // variable's template.
                var type = fromContainerParameters.Any() ?
                    GetTypeWithMaxSize(fromContainerParameters.Select(
                    item => _findParameterTypeService.FindByReferenceFromContainer(item))) :
                    ParameterType.FromVariableType(variable.Template.ValueType);

                var parameterDescriptor = CreateParameterDescriptor(
                    variable.Address,
                    type,
                    '"'+description.VariableName + '"',
                    description.NodeValue,
                    _uniqueVariableIdManager.GetNextVariableId().ToString(),
                    DefineInputOrOutput(variable),
                    parameterDescriptionRepository);

                if (description.ModbusRegister >= 0)
                    parameterDescriptor.SetModbusRegister(description.ModbusRegister);

                // The default value is formatted by the variable's own value type, not by the
                // chosen parameter type.
                if (description.DefaultValue != null)
                    parameterDescriptor.SetDefaultValue(GetDefaultValueAsString(description.DefaultValue,
                        variable.Template.ValueType));

                yield return parameterDescriptor;
            }
        }

        /// <summary>
        /// For inputNumber 3 the name is the resource text with 3 appended, in double quotes.
        /// isInput is true here and false in BuildOutputByVariable, and it sets the WRITE flag of
        /// any new property node.
        /// </summary>
        public ParameterDescriptor BuildInputByVariable(BaseVariable variable, int inputNumber, string nodeValue,
            ParameterDescriptionRepository parameterDescriptionRepository)
        {
            return CreateParameterDescriptor(variable.Address,
                ParameterType.FromVariableType(variable.Template.ValueType),
                String.Format("\"{0}{1}\"", Resources.String63, inputNumber), nodeValue,
                _uniqueVariableIdManager.GetNextVariableId().ToString(), true, parameterDescriptionRepository);
        }

        public ParameterDescriptor BuildOutputByVariable(BaseVariable variable, int outputNumber, string nodeValue,
            ParameterDescriptionRepository parameterDescriptionRepository)
        {
            return CreateParameterDescriptor(variable.Address,
                ParameterType.FromVariableType(variable.Template.ValueType),
                String.Format("\"{0}{1}\"", Resources.String64, outputNumber), nodeValue,
                _uniqueVariableIdManager.GetNextVariableId().ToString(), false, parameterDescriptionRepository);
        }


        /// <summary>
        /// Gives the flag passed on as isInput: Input storage gives false and Output gives true.
        /// Any other storage type throws NotSupportedException.
        /// </summary>
        private static bool DefineInputOrOutput(BaseVariable variable)
        {
            switch (variable.Template.StorageType)
            {
                case StorageType.Input:
                    return false;

                case StorageType.Output:
                    return true;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Fallback when the repository has no entry. A plain VariableInfo gives a standard
        /// description. A NetworkVariableInfo gives a network one with its register address
        /// converted to int and its default value. Other info types throw NotSupportedException.
        /// </summary>
        private VariableDescription CreateVariableDescription(BaseVariableInfo variableInfo)
        {
            var variable = variableInfo.GetRealVariable(_program);

            if (variableInfo is VariableInfo)
                return VariableDescription.AsStandard(variable, variableInfo.NameVariable);

            var networkVariableInfo = variableInfo as NetworkVariableInfo;
            if (networkVariableInfo != null)
                return VariableDescription.AsNetwork(variable, networkVariableInfo.NameVariable,
                    Convert.ToInt32(networkVariableInfo.AddressRegister),
                    networkVariableInfo.DefaultValue.Value);

            throw new NotSupportedException();
        }

        private static ParameterDescriptor CreateParameterDescriptor(int variableAddress, ParameterType parameterType,
            string descriptorName,
            string nodeValue, string uniqueId, bool isInput,
            ParameterDescriptionRepository parameterDescriptionRepository)
        {
            // Property nodes are shared per direction, type name and size. A new one, named "PR_"
            // plus nodeValue, is made only when the repository has none.
            var propertyNode = parameterDescriptionRepository.FindPropertyNode(isInput,
                parameterType.TypeName, parameterType.Size);

            if (propertyNode == null)
                propertyNode = CreatePropertyNode("PR_" + nodeValue,
                    isInput, parameterType.TypeName, parameterType.Size);

            var descriptorNode = CreateDescriptorNode(descriptorName,
                "DES_" + nodeValue, uniqueId);

            // The NODE item links to both child items through their OpeningAttributes.
            // Convert.ToUInt16 throws OverflowException for addresses below 0 or above 65535.
            var node = CreateNode(nodeValue, Convert.ToUInt16(variableAddress), propertyNode.OpeningAttributes,
                descriptorNode.OpeningAttributes);

            return new ParameterDescriptor(node, propertyNode, descriptorNode);
        }

        /// <summary>
        /// The address goes into the key as four lowercase hex digits, with the parameter name as
        /// the value; address 26 gives VALUE&lt;0x001a&gt;.
        /// </summary>
        private static DescriptionItem CreateNode(string parameterName, ushort address, string propertyName,
            string descriptorName)
        {
            return new DescriptionItem("NODE", null)
                .SetPropertyValue("PROPERTY", propertyName)
                .SetPropertyValue(String.Format("VALUE<0x{0:x4}>", address), parameterName)
                .SetPropertyValue("DESCRIPTOR", descriptorName);
        }

        /// <summary>
        /// WRITE is YES only when the input flag is set. READ and OPERATIVE are always YES, and
        /// KOMPLEX_TYPES is always NO.
        /// </summary>
        private static DescriptionItem CreatePropertyNode(string propertyName, bool isInput, string typeName,
            int typeSize)
        {
            return new DescriptionItem("PROPERTY", null) { OpeningAttributes = propertyName }
                .SetPropertyValue("READ", "YES")
                .SetPropertyValue("WRITE", isInput ? "YES" : "NO")
                .SetPropertyValue("OPERATIVE", "YES")
                .SetPropertyValue("KOMPLEX_TYPES", "NO")
                .SetPropertyValue("TYPE", typeName)
                .SetPropertyValue("SIZE", typeSize.ToString());
        }

        /// <summary>
        /// nodeAttribute becomes the OpeningAttributes that the NODE item refers to.
        /// </summary>
        private static DescriptionItem CreateDescriptorNode(string name, string nodeAttribute, string uniqueId)
        {
            return new DescriptionItem("DESCRIPTOR", null) { OpeningAttributes = nodeAttribute }
                .SetPropertyValue("M0x82", name)
                .SetPropertyValue("M0x0d", uniqueId);
        }

        /// <summary>
        /// Produces invariant-culture text. Float uses exponent notation with the plus removed, so
        /// 1.5 becomes "1.500000e+000" and then "1.500000e000"; negative exponents keep their
        /// minus. Unsigned types throw OverflowException when out of range, and any other value
        /// type throws NotSupportedException.
        /// </summary>
        private static string GetDefaultValueAsString(object defaultValue, VariableType variableType)
        {
            switch (variableType)
            {
                case VariableType.Float:
                    return Convert.ToSingle(defaultValue).ToString("e", CultureInfo.InvariantCulture)
                        .Replace("+", String.Empty);

                case VariableType.UInt:
                    return Convert.ToUInt32(defaultValue).ToString(CultureInfo.InvariantCulture);

                case VariableType.UByte:
                    return Convert.ToByte(defaultValue).ToString(CultureInfo.InvariantCulture);

                case VariableType.UShort:
                    return Convert.ToUInt16(defaultValue).ToString(CultureInfo.InvariantCulture);

                // Any non-zero value becomes "1".
                case VariableType.Bool:
                    return Convert.ToInt32(defaultValue) == 0 ? "0" : "1";

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Needs a non-empty list whose type names all match, ignoring case. An empty list throws
        /// ArgumentException and mixed names throw CompilerException.
        /// </summary>
        private static ParameterType GetTypeWithMaxSize(IEnumerable<ParameterType> types)
        {
            var list = types.ToList();

            if (list.Count == 0)
                throw new ArgumentException("types");

            var name = list.ElementAt(0).TypeName;
            if (!list.All(item => String.Equals(item.TypeName, name, StringComparison.OrdinalIgnoreCase)))
                throw new CompilerException();

            // Keeps the larger size, and on a tie the later item wins, so sizes 2, 4, 4 return the
            // last size-4 type.
            return list.Aggregate((a, b) => a.Size > b.Size ? a : b);
        }
    }
}

/*
 * Builds parameter descriptors for the relay program's variables and adds each one to the
 * descriptor repository. The public Build methods take a node that describes a plain, network or
 * remote network variable. They allow at most one container reference, which first rewrites the
 * node through the update service. They then pass the node to BuildParameterDescriptorByNode,
 * which reuses a property node from the finder or creates a new one, and calls the factory method
 * that matches the node kind. Variable GUIDs are mapped to integer modificators kept in a shared
 * repository, and those modificators come from the same id manager that numbers descriptors built
 * from BaseVariable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Factories;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// Сервис для создания параметров.
    /// </summary>
    public sealed class BuildLogicParameterDescriptorsService : IBuildLogicParameterDescriptorsService
    {
        /// <summary>
        /// One id source serves two purposes: modificator values for newly seen variable GUIDs, and
        /// the unique ids of descriptors built from BaseVariable.
        /// </summary>
        private readonly UniqueIdManager _uniqueVariableIdManager;

        private readonly IUpdateNodeThatDescribeVariableService _updateNodeThatDescribeVariable;

        private readonly IVariableUniqueIdModificatorRepository _variableUniqueIdModificatorRepository;

        private readonly IParameterDescriptorRepository _parameterDescriptorRepository;

        private readonly FindParameterPropertyService _findPropertyService;

        private readonly ParameterDescriptorFactory _parameterDescriptorFactory;

        /// <summary>
        /// All four injected dependencies are checked for null and throw ArgumentNullException. The
        /// factory and the property finder are created here rather than injected.
        /// </summary>
        internal BuildLogicParameterDescriptorsService(
            UniqueIdManager uniqueVariableIdManager,
            IUpdateNodeThatDescribeVariableService updateNodeThatDescribeVariable,
            IVariableUniqueIdModificatorRepository variableUniqueIdModificatorRepository,
            IParameterDescriptorRepository parameterDescriptorRepository)
        {
            _uniqueVariableIdManager = uniqueVariableIdManager ?? throw new ArgumentNullException(nameof(uniqueVariableIdManager));
            _updateNodeThatDescribeVariable = updateNodeThatDescribeVariable ?? throw new ArgumentNullException(nameof(updateNodeThatDescribeVariable));
            _variableUniqueIdModificatorRepository = variableUniqueIdModificatorRepository ?? throw new ArgumentNullException(nameof(variableUniqueIdModificatorRepository));
            _parameterDescriptorFactory = new ParameterDescriptorFactory();
            _findPropertyService = new FindParameterPropertyService(new FindPropertySectionService());
            _parameterDescriptorRepository = parameterDescriptorRepository ?? throw new ArgumentNullException(nameof(parameterDescriptorRepository));
        }

        /// <summary>
        /// With no references, a network descriptor is built straight from the node. With one
        /// reference, the node is first updated from it, and the ReferenceAction decides how the
        /// result is marked and stored. Two or more references throw
        /// ReferencesCountMoreOneException.
        /// </summary>
        public void BuildByNetworkInputVariableNode(NodeThatDescribeVariable networkInputVariableNode, IEnumerable<VariableReferenceFromContainer> referenceFromContainers, Guid variableUniqueId)
        {
            // Materialised once, so that Count and the indexer below read the same snapshot and do
            // not enumerate the caller's sequence again.
            var references = referenceFromContainers.ToList();
            switch (references.Count)
            {
                case 0:
                    {
                        ParameterDescriptor parameterDescriptor = BuildParameterDescriptorByNode(networkInputVariableNode, GetUniqueIdModificatorForVariable(variableUniqueId), NodeType.Network);
                        _parameterDescriptorRepository.AddParameterDescriptor(parameterDescriptor);
                        return;
                    }
                case 1:
                    {
                        VariableReferenceFromContainer variableReferenceFromContainer = references[0];
                        switch (variableReferenceFromContainer.ReferenceAction)
                        {
                            // ChangeReference is stored like an unreferenced descriptor, only
                            // built from the updated node.
                            case ReferenceAction.ChangeReference:
                                {
                                    ParameterDescriptor parameterDescriptor = BuildParameterDescriptorByNodeWithReference(networkInputVariableNode, variableReferenceFromContainer, GetUniqueIdModificatorForVariable(variableUniqueId), NodeType.Network);
                                    _parameterDescriptorRepository.AddParameterDescriptor(parameterDescriptor);
                                    return;
                                }
                            case ReferenceAction.AddReference:
                                {
                                    // For AddReference, "U" is appended to the property node's
                                    // existing opening attributes after the descriptor is built.
                                    // The descriptor is also marked read-only by network and
                                    // stored through the unique-property path instead of
                                    // AddParameterDescriptor.
                                    ParameterDescriptor parameterDescriptor = BuildParameterDescriptorByNodeWithReference(networkInputVariableNode, variableReferenceFromContainer, GetUniqueIdModificatorForVariable(variableUniqueId), NodeType.Network);
                                    parameterDescriptor.PropertyNode.OpeningAttributes += "U";
                                    parameterDescriptor.SetCustomAttribute(CustomAttributes.ReadOnlyByNetwork);
                                    _parameterDescriptorRepository.AddParameterDescriptorWithUniqueProperty(parameterDescriptor);
                                    return;
                                }
                            // Any ReferenceAction other than ChangeReference and AddReference is
                            // rejected.
                            default:
                                throw new NotSupportedException();
                        }
                    }
                // Reached when the list holds two or more references.
                default:
                    throw new ReferencesCountMoreOneException();
            }
        }

        /// <summary>
        /// References are not considered here. Unlike the other node-based builders, this
        /// descriptor is not marked Invisible.
        /// </summary>
        public void BuildByNetworkOutputVariableNode(NodeThatDescribeVariable networkOutputVariableNode, Guid variableUniqueId)
        {
            ParameterDescriptor parameterDescriptor = BuildParameterDescriptorByNode(networkOutputVariableNode, GetUniqueIdModificatorForVariable(variableUniqueId), NodeType.Network);
            _parameterDescriptorRepository.AddParameterDescriptor(parameterDescriptor);
        }

        /// <summary>
        /// Follows the same zero-or-one reference split as the network input, but the reference
        /// action is not inspected. Both cases produce a remote network descriptor marked
        /// Invisible.
        /// </summary>
        public void BuildByRemoteNetworkInputVariableNode(NodeThatDescribeVariable remoteNetworkInputVariableNode, IEnumerable<VariableReferenceFromContainer> referenceFromContainers, Guid variableUniqueId)
        {
            var references = referenceFromContainers.ToList();
            switch (references.Count)
            {
                case 0:
                    {
                        ParameterDescriptor parameterDescriptor = BuildParameterDescriptorByNode(remoteNetworkInputVariableNode, GetUniqueIdModificatorForVariable(variableUniqueId), NodeType.RemoteNetwork);
                        parameterDescriptor.SetCustomAttribute(CustomAttributes.Invisible);
                        _parameterDescriptorRepository.AddParameterDescriptor(parameterDescriptor);
                        return;
                    }
                case 1:
                    {
                        VariableReferenceFromContainer reference = references[0];
                        ParameterDescriptor parameterDescriptor = BuildParameterDescriptorByNodeWithReference(remoteNetworkInputVariableNode, reference, GetUniqueIdModificatorForVariable(variableUniqueId), NodeType.RemoteNetwork);
                        parameterDescriptor.SetCustomAttribute(CustomAttributes.Invisible);
                        _parameterDescriptorRepository.AddParameterDescriptor(parameterDescriptor);
                        return;
                    }
                default:
                    throw new ReferencesCountMoreOneException();
            }
        }

        /// <summary>
        /// Standard input node: with no reference it is built from the node as is, and with one
        /// reference from the node updated by that reference. Both results are marked Invisible,
        /// and more than one reference throws.
        /// </summary>
        public void BuildByInputVariableNode(NodeThatDescribeVariable inputVariableNode, IEnumerable<VariableReferenceFromContainer> referenceFromContainers, Guid variableUniqueId)
        {
            var references = referenceFromContainers.ToList();
            switch (references.Count)
            {
                case 0:
                    {
                        ParameterDescriptor parameterDescriptor = BuildParameterDescriptorByNode(inputVariableNode, GetUniqueIdModificatorForVariable(variableUniqueId), NodeType.Standard);
                        parameterDescriptor.SetCustomAttribute(CustomAttributes.Invisible);
                        _parameterDescriptorRepository.AddParameterDescriptor(parameterDescriptor);
                        return;
                    }
                case 1:
                    {
                        VariableReferenceFromContainer reference = references[0];
                        ParameterDescriptor parameterDescriptor = BuildParameterDescriptorByNodeWithReference(inputVariableNode, reference, GetUniqueIdModificatorForVariable(variableUniqueId), NodeType.Standard);
                        parameterDescriptor.SetCustomAttribute(CustomAttributes.Invisible);
                        _parameterDescriptorRepository.AddParameterDescriptor(parameterDescriptor);
                        return;
                    }
                default:
                    throw new ReferencesCountMoreOneException();
            }
        }

        /// <summary>
        /// Node-based overload for standard output variables. References are not considered, and
        /// the descriptor is marked Invisible.
        /// </summary>
        public void BuildByOutputVariable(NodeThatDescribeVariable nodeThatDescribeVariable, Guid variableUniqueId)
        {
            ParameterDescriptor parameterDescriptor = BuildParameterDescriptorByNode(nodeThatDescribeVariable, GetUniqueIdModificatorForVariable(variableUniqueId), NodeType.Standard);
            parameterDescriptor.SetCustomAttribute(CustomAttributes.Invisible);
            _parameterDescriptorRepository.AddParameterDescriptor(parameterDescriptor);
        }

        /// <summary>
        /// The descriptor is built from a BaseVariable instead of a node. The type comes only from
        /// the template's value type, with no mapping type. The id is a fresh value from the id
        /// manager, not a per-GUID modificator, so every call yields a new id.
        /// </summary>
        public void BuildByInputVariable(BaseVariable variable, int inputNumber, string nodeValue, object minValue, object maxValue)
        {
            ParameterType parameterType = ParameterType.FromVariableType(variable.Template.ValueType);
            // Property nodes of descriptors already stored with non-unique properties are passed
            // to the finder, so descriptors added earlier are part of each lookup.
            IEnumerable<DescriptionItem> anotherProperties = from item in _parameterDescriptorRepository.LoadWithNonUniqueProperties()
                                                             select item.PropertyNode;
            // When the finder returns null, a new input property node is created and named "PR_"
            // followed by nodeValue.
            DescriptionItem propertyNode = _findPropertyService.FindBy(isInput: true, parameterType.TypeName, parameterType.Size, anotherProperties)
                ?? PropertyNodeFactory.Create("PR_" + nodeValue, isInput: true, parameterType.TypeName, parameterType.Size);
            // The last argument is a quoted label. For inputNumber 3 it is a double quote, then
            // the String63 resource text, then "3", then a closing double quote.
            ParameterDescriptor parameterDescriptor = _parameterDescriptorFactory.Create(variable.Address, nodeValue, propertyNode, _uniqueVariableIdManager.GetNextId(), "\"" + Resources.String63 + inputNumber + "\"");
            parameterDescriptor.SetMinMaxValues(minValue, maxValue);
            parameterDescriptor.SetCustomAttribute(CustomAttributes.Invisible);
            _parameterDescriptorRepository.AddParameterDescriptor(parameterDescriptor);
        }

        /// <summary>
        /// Mirrors BuildByInputVariable for outputs: the lookup runs with isInput false, and the
        /// label uses String64 with outputNumber.
        /// </summary>
        public void BuildByOutputVariable(BaseVariable variable, int outputNumber, string nodeValue, object minValue, object maxValue)
        {
            ParameterType parameterType = ParameterType.FromVariableType(variable.Template.ValueType);
            IEnumerable<DescriptionItem> anotherProperties = from item in _parameterDescriptorRepository.LoadWithNonUniqueProperties()
                                                             select item.PropertyNode;
            DescriptionItem propertyNode = _findPropertyService.FindBy(isInput: false, parameterType.TypeName, parameterType.Size, anotherProperties)
                ?? PropertyNodeFactory.Create("PR_" + nodeValue, isInput: false, parameterType.TypeName, parameterType.Size);
            // For outputNumber 2 the label is a double quote, then String64, then "2", then a
            // closing double quote. The id is again taken fresh from the manager.
            ParameterDescriptor parameterDescriptor = _parameterDescriptorFactory.Create(variable.Address, nodeValue, propertyNode, _uniqueVariableIdManager.GetNextId(), "\"" + Resources.String64 + outputNumber + "\"");
            parameterDescriptor.SetMinMaxValues(minValue, maxValue);
            parameterDescriptor.SetCustomAttribute(CustomAttributes.Invisible);
            _parameterDescriptorRepository.AddParameterDescriptor(parameterDescriptor);
        }

        /// <summary>
        /// Returns the stored modificator for the GUID if one exists. Otherwise it takes the next
        /// id, stores the pair, and returns that id. Because of this, repeated Build calls for the
        /// same variable GUID get the same integer.
        /// </summary>
        private int GetUniqueIdModificatorForVariable(Guid variableUniqueId)
        {
            int? modificatorByVariableUniqueId = _variableUniqueIdModificatorRepository.GetModificatorByVariableUniqueId(variableUniqueId);
            if (modificatorByVariableUniqueId.HasValue)
            {
                return modificatorByVariableUniqueId.Value;
            }
            // The repository is only written when the GUID was not found, so each GUID is stored
            // here at most once per call sequence.
            VariableUniqueIdModificator variableUniqueIdModificator = new VariableUniqueIdModificator(_uniqueVariableIdManager.GetNextId(), variableUniqueId);
            _variableUniqueIdModificatorRepository.Store(variableUniqueIdModificator);
            return variableUniqueIdModificator.ModificatorValue;
        }

        /// <summary>
        /// Shared builder behind all node-based public methods. The uniqueId it receives is the
        /// modificator resolved by the caller.
        /// </summary>
        private ParameterDescriptor BuildParameterDescriptorByNode(NodeThatDescribeVariable node, int uniqueId, NodeType nodeType)
        {
            // The same existing property nodes are gathered as in the BaseVariable builders and
            // passed to the finder below.
            IEnumerable<DescriptionItem> anotherProperties = from item in _parameterDescriptorRepository.LoadWithNonUniqueProperties()
                                                             select item.PropertyNode;
            // Unlike the BaseVariable path, the parameter type here also depends on the node's
            // MappingType.
            ParameterType parameterType = ParameterType.FromVariableType(node.VariableType, node.MappingType);
            // The input/output direction comes from the node itself. When nothing is found, the
            // new property is named "PR_" followed by the node's NodeValue.
            DescriptionItem propertyNode = _findPropertyService.FindBy(node.IsInput, parameterType.TypeName, parameterType.Size, anotherProperties) 
                ?? PropertyNodeFactory.Create("PR_" + node.NodeValue, node.IsInput, parameterType.TypeName, parameterType.Size);
            // Each NodeType selects its own factory method. A value outside the three enum members
            // throws NotSupportedException.
            return nodeType switch
            {
                NodeType.Standard => _parameterDescriptorFactory.CreateByNodeThatDescribeVariable(node, propertyNode, uniqueId),
                NodeType.Network => _parameterDescriptorFactory.CreateByNodeThatDescribeNetworkVariable(node, propertyNode, uniqueId),
                NodeType.RemoteNetwork => _parameterDescriptorFactory.CreateByNodeThatDescribeRemoteNetworkVariable(node, propertyNode, uniqueId),
                _ => throw new NotSupportedException(),
            };
        }

        /// <summary>
        /// The node returned by the update service, not the original node, is what the descriptor
        /// is built from.
        /// </summary>
        private ParameterDescriptor BuildParameterDescriptorByNodeWithReference(NodeThatDescribeVariable node, VariableReferenceFromContainer reference, int uniqueId, NodeType nodeType)
        {
            return BuildParameterDescriptorByNode(_updateNodeThatDescribeVariable.UpdateByReferenceFromContainer(node, reference), uniqueId, nodeType);
        }

        /// <summary>
        /// Private selector that tells BuildParameterDescriptorByNode which factory method to call.
        /// </summary>
        private enum NodeType
        {
            Standard = 0,
            Network = 1,
            RemoteNetwork = 2,
        }
    }
}

/*
 * Writes links between a logic container and the containers that reference a variable into a LINKS
 * node. Each call looks up the variable's node index in the logic container once, and every
 * reference resolves its own link point through the node-index service and the container
 * repository. A link is either a shadow clone from the logic node to the reference point, or a
 * pair of plain links from the reference point to the logic node and to the storage parameter.
 * Each call builds a fresh variable-name generator over the given containers section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Linker
{
    public sealed class LinkSimpleContainerWithLogicService
    {
        private readonly DescriptionItem _linksNode;
        private readonly ContainerDescriptor _logicContainerDescriptor;
        private readonly IFindNodeIndexService _findNodeIndexService;
        private readonly IContainerRepository _containerRepository;
        /// <summary>
        /// Decides from the whole reference list whether network-variable links are written as
        /// shadow clones.
        /// </summary>
        private readonly UseShadowCloneForNetworkVariableSpecification _useShadowCloneSpecification;

        public LinkSimpleContainerWithLogicService(
            DescriptionItem linksNode,
            ContainerDescriptor logicContainerDescriptor,
            IFindNodeIndexService findNodeIndexService,
            IContainerRepository containerRepository)
        {
            _linksNode = linksNode ?? throw new ArgumentNullException(nameof(linksNode));
            // Unlike the links node, this argument is not checked for null here.
            _logicContainerDescriptor = logicContainerDescriptor;
            // The tag is checked after assignment and fails with InvalidOperationException.
            if (!string.Equals(linksNode.Tag, "LINKS", StringComparison.Ordinal))
            {
                throw new InvalidOperationException();
            }

            _findNodeIndexService = findNodeIndexService;
            _containerRepository = containerRepository;
            _useShadowCloneSpecification = new UseShadowCloneForNetworkVariableSpecification();
        }

        /// <summary>
        /// Only variables with network-variable storage are accepted. Any other storage type throws
        /// before any link is written.
        /// </summary>
        public void LinkLogicContainerByVariable(BaseVariable variable, IEnumerable<IExternalReferenceToVariable> references,
            ContainersSection variableDefinitionRepository)
        {
            if (variable.Template.StorageType != StorageType.NetworkVariable)
            {
                throw new NotSupportedException();
            }

            var generateVariableNameService = new GenerateVariableNameService(variableDefinitionRepository);
            string logicContainerName = _logicContainerDescriptor.Name;
            // The index is looked up once, so every reference links to the same logic container
            // node.
            int nodeIndex = _findNodeIndexService.FindByVariable(variable, _logicContainerDescriptor);

            foreach (IExternalReferenceToVariable item in references)
            {
                switch (item.ReferenceAction)
                {
                    // For a read, the logic node comes first and the reference point second in the
                    // shadow-clone link.
                    case ReferenceAction.Read:
                        LinkPoint readLinkPoint = item.GetLinkPoint(_findNodeIndexService, _containerRepository);
                        _linksNode.SetLinkValueAsShadowClone(
                            LinkPoint.Create(logicContainerName, nodeIndex),
                            readLinkPoint, generateVariableNameService);
                        break;
                    // For a write, the reference point is resolved once and is the source of both
                    // the logic-node link and the storage-parameter link.
                    case ReferenceAction.Write:
                        LinkPoint writeLinkPoint = item.GetLinkPoint(_findNodeIndexService, _containerRepository);
                        _linksNode.SetLinkValue(
                            writeLinkPoint,
                            LinkPoint.Create(logicContainerName, nodeIndex),
                            generateVariableNameService);
                        _linksNode.SetLinkValue(
                            writeLinkPoint,
                            LinkPoint.AsStorageParameter(),
                            generateVariableNameService);
                        break;
                    // An unknown action throws partway through the loop, and links already written
                    // for earlier references stay in the node.
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Unlike LinkLogicContainerByVariable, this method chooses the link style once for all
        /// references instead of per reference action. It handles fixed-address and
        /// network-variable storage. Other storage types match no case and write nothing.
        /// References that do not implement IExternalReferenceToVariable are skipped by OfType.
        /// </summary>
        public void LinkLogicContainerByNetworkVariable(
            BaseVariable variable,
            IEnumerable<BaseReferenceToVariableDescriptor> references,
            ContainersSection variableDefinitionRepository)
        {
            var generateVariableNameService = new GenerateVariableNameService(variableDefinitionRepository);

            // Materialised so that the specification and the loops below read the same list.
            List<BaseReferenceToVariableDescriptor> variableDescriptions = references.ToList();
            // Evaluated once; the result applies to every reference in both storage cases.
            bool useShadowCloneForNetworkVariables = _useShadowCloneSpecification.IsSatisfied(variableDescriptions);

            string logicContainerName = _logicContainerDescriptor.Name;
            switch (variable.Template.StorageType)
            {
                // The fixed-address and network-variable cases run identical steps.
                case StorageType.FixedAddress:
                    {
                        int nodeIndex = _findNodeIndexService.FindByVariable(variable, _logicContainerDescriptor);

                        foreach (IExternalReferenceToVariable referenceItem in variableDescriptions.OfType<IExternalReferenceToVariable>())
                        {
                            if (useShadowCloneForNetworkVariables)
                            {
                                _linksNode.SetLinkValueAsShadowClone(
                                    LinkPoint.Create(logicContainerName, nodeIndex),
                                    referenceItem.GetLinkPoint(_findNodeIndexService, _containerRepository),
                                    generateVariableNameService);
                            }
                            else
                            {
                                // The point is resolved once and shared by the logic-node link and
                                // the storage-parameter link.
                                LinkPoint currentLinkPoint = referenceItem.GetLinkPoint(_findNodeIndexService, _containerRepository);
                                _linksNode.SetLinkValue(
                                    currentLinkPoint,
                                    LinkPoint.Create(logicContainerName, nodeIndex),
                                    generateVariableNameService);
                                _linksNode.SetLinkValue(
                                    currentLinkPoint,
                                    LinkPoint.AsStorageParameter(),
                                    generateVariableNameService);
                            }
                        }

                    }
                    break;
                // Same index lookup and link choice as the fixed-address case.
                case StorageType.NetworkVariable:
                    {
                        int nodeIndex = _findNodeIndexService.FindByVariable(variable, _logicContainerDescriptor);

                            foreach (IExternalReferenceToVariable referenceItem in variableDescriptions.OfType<IExternalReferenceToVariable>())
                            {
                                if (useShadowCloneForNetworkVariables)
                                {
                                    _linksNode.SetLinkValueAsShadowClone(
                                        LinkPoint.Create(logicContainerName, nodeIndex),
                                        referenceItem.GetLinkPoint(_findNodeIndexService, _containerRepository),
                                        generateVariableNameService);
                                }
                                else
                                {
                                    LinkPoint currentLinkPoint = referenceItem.GetLinkPoint(_findNodeIndexService, _containerRepository);
                                    _linksNode.SetLinkValue(
                                        currentLinkPoint,
                                        LinkPoint.Create(logicContainerName, nodeIndex),
                                        generateVariableNameService);
                                    _linksNode.SetLinkValue(
                                        currentLinkPoint,
                                        LinkPoint.AsStorageParameter(),
                                        generateVariableNameService);
                                }
                            }
                        
                    }
                    break;
            }
        }
    }
}

/*
 * Links variables of the logic container to other containers by writing entries into a
 * caller-supplied links description node. Each link is built by resolving the variable's node
 * index in the logic container through the find-index service. That node is then paired with a
 * link point on the other side: the reference's own link point, a node of the single master Modbus
 * container, or a storage parameter. Storage types and reference actions are checked first.
 * Unsupported combinations throw NotSupportedException or InvalidOperationException.
 */
using DomainTemplates;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    internal sealed class LinkLogicContainerService : ILinkLogicContainerService
    {
        private readonly IFindNodeIndexService _findNodeIndexService;

        private readonly IContainerRepository _containerRepository;

        /// <summary>
        /// Created once and used only by LinkByNetworkVariable. It decides between a single
        /// shadow-clone entry and a pair of plain entries.
        /// </summary>
        private readonly DomainLayer.ContainersVer2.References.UseShadowCloneSpecification _useShadowCloneSpecification;

        public LinkLogicContainerService(IFindNodeIndexService findNodeIndexService, IContainerRepository containerRepository)
        {
            _findNodeIndexService = findNodeIndexService ??
                throw new ArgumentNullException(nameof(findNodeIndexService));

            _containerRepository = containerRepository;
            _useShadowCloneSpecification = new DomainLayer.ContainersVer2.References.UseShadowCloneSpecification();
        }

        public void LinkWithSimpleContainerByStandardVariable(BaseVariable variable,
            IEnumerable<DomainLayer.ContainersVer2.References.VariableReferenceFromContainer> references,
            GenerateVariableNameService generateVariableNameService,
            DescriptionItem linksNode)
        {
            // Only Standard storage variables are accepted, because the index lookup below is done
            // against the logic container.
            if (variable.Template.StorageType != StorageType.Standard)
                throw new NotSupportedException();
            ContainerDescriptor logicContainer = _containerRepository.LoadLogicContainer();
            string logicContainerName = logicContainer.Name;
            // The index is resolved once and shared by every reference, so all references link to
            // the same logic-container node.
            int variableIndex = _findNodeIndexService.FindByVariable(variable, logicContainer);
            foreach (DomainLayer.ContainersVer2.References.VariableReferenceFromContainer reference in references)
            {
                // The switch only dispatches to the local functions, and the link point they
                // return is discarded. Any action other than Read or Write throws, and links
                // already written for earlier references stay in the links node.
                LinkPoint _ = reference.ReferenceAction switch
                {
                    ReferenceAction.Read => SetReadLink(),
                    ReferenceAction.Write => SetWriteLink(),
                    _ => throw new NotSupportedException()
                };

                // A write reference gets two entries keyed by its own link point: one to the
                // logic-container node and one to the storage parameter. The reference computes
                // its link point from the find-index service and the repository.
                LinkPoint SetWriteLink()
                {
                    LinkPoint link = reference.GetLinkPoint(_findNodeIndexService, _containerRepository);
                    linksNode.SetLinkValue(link,
                        LinkPoint.AsContainerNodeWithIndex(logicContainerName, variableIndex),
                        generateVariableNameService);
                    linksNode.SetLinkValue(link, LinkPoint.AsStorageParameter(), generateVariableNameService);
                    return link;
                }

                // A read reference gets a single shadow-clone entry from its link point to the
                // logic-container node, with no storage-parameter entry.
                LinkPoint SetReadLink()
                {
                    LinkPoint link = reference.GetLinkPoint(_findNodeIndexService, _containerRepository);
                    linksNode.SetLinkValueAsShadowClone(link, LinkPoint.AsContainerNodeWithIndex(logicContainerName, variableIndex),
                        generateVariableNameService);
                    return link;
                }
            }
        }

        /// <summary>
        /// Links a Standard logic variable to the master Modbus container node for an Output remote
        /// variable. Any other remote storage type throws NotSupportedException.
        /// </summary>
        public void LinkWithOutputMasterContainer(BaseVariable logicContainerInputVariable, BaseVariable remoteVariable, GenerateVariableNameService generateVariableNameService, DescriptionItem linksNode, IMasterContainerNodeRepository masterContainerNodeRepository)
        {
            if (logicContainerInputVariable.Template.StorageType != StorageType.Standard)
                throw new NotSupportedException();
            // Checked before the remote variable's template is read in the switch.
            _ = remoteVariable ?? throw new ArgumentNullException(nameof(remoteVariable));
            switch (remoteVariable.Template.StorageType)
            {
                case StorageType.Output:
                    LinkWithDiscretableMasterContainer();
                    return;
                default:
                    throw new NotSupportedException();
            }

            void LinkWithDiscretableMasterContainer()
            {
                // SingleOrDefault yields null when no master Modbus container exists and throws
                // when more than one matches.
                ContainerDescriptor? masterContainer = _containerRepository
                 .LoadContainersBySpecification(DomainLayer.ContainersVer2.Specifications.MasterModbusContainerSpecification.Instance)
                 .SingleOrDefault();

                // Without a master container nothing is linked and no error is raised.
                if (masterContainer == default)
                    return;

                ContainerDescriptor logicContainer = _containerRepository.LoadLogicContainer();
                int variableIndex = _findNodeIndexService.FindByVariable(logicContainerInputVariable, logicContainer);

                // The remote variable must already be described in the master container node
                // repository, and a missing node throws.
                NodeThatDescribeVariable remoteVariableLocation =
                    masterContainerNodeRepository.GetByVariableLocation(VariableLocation.FromVariable(remoteVariable))
                    ?? throw new InvalidOperationException();

                // The node's VariableAddress is turned into an output offset, then resolved to a
                // node index in the master container.
                LinkPoint link = LinkPoint.AsContainerNodeWithIndex(masterContainer.Name,
                    _findNodeIndexService.FindByVariableLocation(VariableLocation.FromOutputOffset(remoteVariableLocation.VariableAddress), masterContainer));

                linksNode.SetLinkValue(link,
                    LinkPoint.AsContainerNodeWithIndex(logicContainer.Name, variableIndex),
                    generateVariableNameService);
            }
        }

        /// <summary>
        /// Mirrors LinkWithOutputMasterContainer, except that the logic variable must have Input
        /// storage and the remote may be Output or Network.
        /// </summary>
        public void LinkWithInputMasterContainer(BaseVariable logicContainerOutputVariable, BaseVariable remoteVariable, GenerateVariableNameService generateVariableNameService, DescriptionItem linksNode, IMasterContainerNodeRepository masterContainerNodeRepository)
        {
            if (logicContainerOutputVariable.Template.StorageType != StorageType.Input)
                throw new NotSupportedException();
            _ = remoteVariable ?? throw new ArgumentNullException(nameof(remoteVariable));
            switch (remoteVariable.Template.StorageType)
            {
                case StorageType.Output:
                case StorageType.Network:
                    LinkWithMasterContainer();
                    return;
                default:
                    throw new NotSupportedException();
            }

            void LinkWithMasterContainer()
            {
                ContainerDescriptor? masterContainer = _containerRepository
                 .LoadContainersBySpecification(DomainLayer.ContainersVer2.Specifications.MasterModbusContainerSpecification.Instance)
                 .SingleOrDefault();

                if (masterContainer == default)
                    return;

                ContainerDescriptor logicContainer = _containerRepository.LoadLogicContainer();
                int variableIndex = _findNodeIndexService.FindByVariable(logicContainerOutputVariable, logicContainer);

                NodeThatDescribeVariable remoteVariableLocation =
                    masterContainerNodeRepository.GetByVariableLocation(VariableLocation.FromVariable(remoteVariable))
                    ?? throw new InvalidOperationException();

                // The address is resolved as an input offset here, where the output method uses an
                // output offset.
                LinkPoint link = LinkPoint.AsContainerNodeWithIndex(masterContainer.Name,
                    _findNodeIndexService.FindByVariableLocation(VariableLocation.FromInputOffset(remoteVariableLocation.VariableAddress), masterContainer));

                // The argument order is reversed relative to the output method: the
                // logic-container node comes first and the master node second.
                linksNode.SetLinkValue(LinkPoint.AsContainerNodeWithIndex(logicContainer.Name, variableIndex),
                    link,
                    generateVariableNameService);
            }
        }

        public void LinkByNetworkVariable(BaseVariable variable, IEnumerable<BaseReferenceToVariableDescriptor> references,
            GenerateVariableNameService generateVariableNameService,
            DescriptionItem linksNode)
        {
            // Materialized once because the references are scanned three times: by the two
            // validations and by the linking loop.
            List<BaseReferenceToVariableDescriptor> referencesList = references.ToList();
            List<BaseReferenceToVariableDescriptor> writingExternalReferences =
                referencesList.Where(item => item.IsExternal() && item.ReferenceAction == ReferenceAction.Write).ToList();
            // At most one external writer is allowed, and when one exists no internal writer may
            // coexist. For example, one external Write plus one internal Write throws
            // InvalidOperationException.
            if (writingExternalReferences.Count > 1) throw new WritingExternalReferencesMoreOneException();
            if (writingExternalReferences.Count > 0)
            {
                if (referencesList.Any(item => item.IsInternal() && item.ReferenceAction == ReferenceAction.Write))
                    throw new InvalidOperationException();
            }

            ContainerDescriptor logicContainer = _containerRepository.LoadLogicContainer();
            string logicContainerName = logicContainer.Name;
            int variableIndex;
            // Only Standard storage produces links and Input throws. Any other storage type leaves
            // the switch with nothing written.
            switch (variable.Template.StorageType)
            {
                case StorageType.Standard:
                    variableIndex = _findNodeIndexService.FindByVariable(variable, logicContainer);
                    // Only references implementing IExternalReferenceToVariable are linked here;
                    // other references take part only in the validation above.
                    foreach (DomainLayer.ContainersVer2.IExternalReferenceToVariable reference in referencesList.OfType<DomainLayer.ContainersVer2.IExternalReferenceToVariable>())
                    {
                        // A reference whose action is Standard cannot be linked.
                        if (reference.ReferenceAction == ReferenceAction.Standard)
                            throw new InvalidOperationException();

                        // When the specification holds, one shadow-clone entry keyed by the
                        // logic-container node is written. This argument order is the reverse of
                        // the read case in LinkWithSimpleContainerByStandardVariable.
                        if (_useShadowCloneSpecification.IsSatisfied(reference))
                        {
                            linksNode.SetLinkValueAsShadowClone(LinkPoint.AsContainerNodeWithIndex(logicContainerName, variableIndex),
                            reference.GetLinkPoint(_findNodeIndexService, _containerRepository),
                            generateVariableNameService);
                        }
                        else
                        {
                            // Otherwise two plain entries are written: network link point to local
                            // node, and storage parameter to local node. In both entries the local
                            // node is the second argument, unlike the write case of
                            // LinkWithSimpleContainerByStandardVariable.
                            LinkPoint networkVariableLink = reference.GetLinkPoint(_findNodeIndexService, _containerRepository);
                            LinkPoint localVariableLink = LinkPoint.AsContainerNodeWithIndex(logicContainerName, variableIndex);
                            linksNode.SetLinkValue(networkVariableLink,
                            localVariableLink,
                            generateVariableNameService);
                            linksNode.SetLinkValue(LinkPoint.AsStorageParameter(),
                            localVariableLink,
                            generateVariableNameService);
                        }
                    }

                    break;
                case StorageType.Input:
                    throw new InvalidOperationException();
            }
        }
    }
}

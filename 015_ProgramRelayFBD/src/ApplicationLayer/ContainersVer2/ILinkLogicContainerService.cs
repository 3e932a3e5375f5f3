/*
 * Links a logic container's variables to other containers through a links description node that is
 * passed in. Standard variables link to simple containers, network variables link to their
 * reference descriptors, and logic inputs or outputs link to master containers. Each call uses the
 * supplied variable-name generator.
 */
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface ILinkLogicContainerService
    {
        void LinkWithSimpleContainerByStandardVariable(BaseVariable variable, IEnumerable<VariableReferenceFromContainer> references,
            GenerateVariableNameService generateVariableNameService, DescriptionItem linksNode);

        void LinkByNetworkVariable(BaseVariable variable, IEnumerable<BaseReferenceToVariableDescriptor> references,
            GenerateVariableNameService generateVariableNameService, DescriptionItem linksNode);
        /// <summary>
        /// The directions pair up: a logic-container input links to an output master container, and
        /// a logic-container output links to an input master container. Each link takes a remote
        /// variable and the master container node repository.
        /// </summary>
        void LinkWithOutputMasterContainer(BaseVariable logicContainerInputVariable, BaseVariable remoteVariable, GenerateVariableNameService generateVariableNameService, DescriptionItem linksNode, IMasterContainerNodeRepository masterContainerNodeRepository);
        void LinkWithInputMasterContainer(BaseVariable logicContainerOutputVariable, BaseVariable remoteVariable, GenerateVariableNameService generateVariableNameService, DescriptionItem linksNode, IMasterContainerNodeRepository masterContainerNodeRepository);
    }
}

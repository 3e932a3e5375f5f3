/*
 * Updates a sequence of DescriptionItem link nodes, with the container repository supplied by the
 * caller.
 */
using System.Collections.Generic;
using Jalmenex.DeviceContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IUpdateLinkNodesService
{
    void Update(IEnumerable<DescriptionItem> linksNode, IContainerRepository containerRepository);
}

/*
 * Builds device parameter nodes from a catalog number and a device address, with an optional IP
 * address that defaults to null.
 */
using System.Collections.Generic;
using System.Net;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public interface IBuildDeviceNodesForMasterContainerService
{
    IEnumerable<NodeByDeviceParameter> BuildNodesByDeviceParameters(int catalogNumber, uint deviceAddress, IPAddress ipAddress = null);
}

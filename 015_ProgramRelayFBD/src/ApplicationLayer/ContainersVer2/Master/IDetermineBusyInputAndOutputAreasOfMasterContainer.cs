/*
 * One query reads a container repository and returns an unnamed pair of integers.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public interface IDetermineBusyInputAndOutputAreasOfMasterContainer
{
    (int, int) GetBusyAreas(IContainerRepository containerRepository);
}

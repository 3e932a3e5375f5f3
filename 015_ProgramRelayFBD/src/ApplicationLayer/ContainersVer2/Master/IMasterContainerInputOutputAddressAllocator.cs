/*
 * Separate requests for an input address and an output address, each sized by an integer.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public interface IMasterContainerInputOutputAddressAllocator
{
    int GetInputAddress(int size);
    int GetOutputAddress(int size);
}

/*
 * Declares two operations: linking a variable descriptor into a named container at a node index,
 * and storing a stream at an address.
 */
using System.IO;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.ProgrammableRelayGeneral.Interfaces
{
    public interface IContainersVer2BuilderFacade
    {
        void BuildLinkFromVariable(IVariableDescriptor variableDescriptor, string containerName, int nodeIndex);
        void StoreResourceToDevice(string address, Stream stream);
    }
}

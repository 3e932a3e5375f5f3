/*
 * Build-time contract: link a variable to a node in a named container, and asynchronously write a
 * stream to a device address.
 */
using System.IO;
using System.Threading.Tasks;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.ProgrammableRelayGeneral.Interfaces
{
    public interface IVisualizationBuilderFacade
    {
        void BuildLinkFromVariable(IVariableDescriptor variableDescriptor, string containerName, int nodeIndex);
        Task StoreResourceToDevice(ushort address, Stream stream);
    }
}

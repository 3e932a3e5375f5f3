/*
 * Creates InterfaceLoraModel instances, passing every argument straight through to its
 * constructor.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.InterfaceLora.Domain;

namespace Jalmenex.InterfaceLora.Infrastructure.Details
{
    sealed class InterfaceLoraModelFactory
    {
        public InterfaceLoraModel CreateModel(int slotNumber, bool canChangeNotifyOnPowerFail, INodeContainerFactory interfaceNodeContainerFactory, NetParameters networkParameters)
        {
            return new InterfaceLoraModel(slotNumber, canChangeNotifyOnPowerFail, interfaceNodeContainerFactory, networkParameters);
        }
    }
}

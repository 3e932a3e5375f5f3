/*
 * Matches network variables whose device runs in RS-485 slave mode and whose real variable type is
 * UnsignedInteger16. It is used through the single Instance.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    internal class SlaveDeviceUint16NetworkVariableSpecification : ISpecification<BaseVariableInfo>
    {
        private SlaveDeviceUint16NetworkVariableSpecification()
        {
        }
        public bool IsSatisfied(BaseVariableInfo variableDescriptor)
        {
            // The type pattern is checked first, so VariableModel is read only from network
            // variables. Other descriptors return false.
            return variableDescriptor is INetworkVariableInfo networkVariableInfo && networkVariableInfo.VariableModel.DeviceModelInfo.Mode == Rs485Mode.Slave && networkVariableInfo.VariableModel.GetRealVariableType() == VariableType.UnsignedInteger16;
        }

        public static SlaveDeviceUint16NetworkVariableSpecification Instance { get; } = new SlaveDeviceUint16NetworkVariableSpecification();
    }
}

using System.Collections.Generic;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// Orders variables, with the mapping parameters they carry along, by their address in the
    /// program's memory: the parameter descriptors of the logic container by the address in their
    /// node, the program variables by their own.
    /// </summary>
    internal static class VariableAddressComparer
    {
        public static IComparer<(ParameterDescriptor Descriptor, MappingParameter Parameter)> InstanceByParameter { get; } =
            Comparer<(ParameterDescriptor Descriptor, MappingParameter Parameter)>.Create((x, y) =>
                GetAddress(x.Descriptor).CompareTo(GetAddress(y.Descriptor)));

        public static IComparer<(BaseVariable RealVariable, MappingParameter MappingParameter)> InstanceByVariable { get; } =
            Comparer<(BaseVariable RealVariable, MappingParameter MappingParameter)>.Create((x, y) =>
                x.RealVariable.Address.CompareTo(y.RealVariable.Address));

        private static int GetAddress(ParameterDescriptor descriptor) =>
            descriptor.Node.GetPropertyAttribute("VALUE").ParseWithHexRecognitionAsInt();
    }
}

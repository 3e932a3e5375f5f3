using System.ComponentModel;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.InterfaceRs485.InfrastructureLayer.Adapters
{
    /// <summary>
    /// A variable of a device template, as the template details show it.
    /// </summary>
    public sealed class DevicePinViewModel
    {
        public string Name { get; set; }

        [TypeConverter(typeof(EnumTypeConverter))]
        public VariableType Type { get; set; }

        public uint RegisterAdress { get; set; }

        public string Description { get; set; }
    }
}

/*
 * Turns a device description into display text listing its communication interfaces, one entry per
 * line. The slot count decides the RS485 or LoRa wording, and the two specification fields decide
 * whether LoRa and Ethernet entries appear. A dash is returned when nothing applies.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.Specifications;
using ProgramRelayFBD.Properties;
using Jalmenex.ProgrammableRelay;
using System.Text;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal sealed class DeviceInterfacesDescriptionBuilder
    {
        public string BuildDescription(DeviceDescription device)
        {
            StringBuilder result = new StringBuilder();

            // A slot count of zero or below adds no slot entry.
            if (device.SlotCount > 0)
            {
                if (device.SlotCount == 1)
                {
                    // With one slot, LoRa replaces RS485 rather than being listed beside it.
                    if (_interfaceLoraSpecification.IsSatisfied(device))
                        result.Append($"1 x LoRa");
                    else
                        result.Append($"1 x {InterfaceType.RS485}");
                }
                else
                {
                    result.Append($"{Resources.DeviceDescription_UpTo} {device.SlotCount} {InterfaceType.RS485}");

                    // With several slots LoRa is added as a second line, so three slots with LoRa
                    // give an "up to 3" RS485 line followed by an "up to 1 LoRa" line.
                    if (_interfaceLoraSpecification.IsSatisfied(device))
                    {
                        result.AppendLine();
                        result.Append($"{Resources.DeviceDescription_UpTo} 1 LoRa");
                    }
                }
            }

            if (_ethernetSpecification.IsSatisfied(device))
            {
                // A line break is added only after earlier text, so the result never starts with a
                // blank line.
                if (result.Length > 0)
                    result.AppendLine();

                result.Append($"1 x {InterfaceType.Ethernet}");
            }

            if (result.Length == 0)
                result.Append('-');

            return result.ToString();
        }

        /// <summary>
        /// Both specifications are created once per builder and reused on every call.
        /// </summary>
        private readonly DeviceContainerWithEthernetSpecification _ethernetSpecification = new DeviceContainerWithEthernetSpecification(); 
        private readonly DeviceWithInterfaceLoraSpecification _interfaceLoraSpecification = new DeviceWithInterfaceLoraSpecification();
    }
}

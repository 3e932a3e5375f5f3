/*
 * Turns each remote slave device into one colon-separated route string with seven fields: the
 * input interface mask, a literal 0, the device's position in the sequence, the output interface
 * mask, the output port, the slave address and a protocol letter. PackRoutes finds the interface
 * description for each device by name and calls the private formatters in that field order. Each
 * formatter returns hex text, or throws when a value is out of range or not supported. The result
 * is lazy, so the lookups and any exceptions happen only when the caller enumerates it.
 */
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

internal sealed class MasterUgmPacker {
    internal IEnumerable<string> PackRoutes(
        IEnumerable<RemoteSlaveDeviceModel> remoteSlaveDevices,
        IEnumerable<InterfaceDescription> interfaceDescriptions) {
        // Copied into a list once because the lookup below runs for every device, and later
        // enumeration of the result uses this snapshot.
        var interfaceDescriptionList = interfaceDescriptions.ToList();
        // deviceNumber is the zero-based position in remoteSlaveDevices. For example, InputNumber
        // 9, the first device, RS485 OutputNumber 2, Address 17 and Rtu give "0200:0:0:4:0:11:R".
        return remoteSlaveDevices.Select((slaveDevice, deviceNumber) => {
            var interfaceDescription =
                (interfaceDescriptionList.FirstOrDefault(item => item.Name.Equals(slaveDevice.InterfaceName)) ?? throw new InvalidOperationException());
            return $"{GetInputInterfaceMask(interfaceDescription)}:0:{GetInputSlaveDeviceAddress(deviceNumber)}:" +
                   $"{GetOutputInterfaceMask(slaveDevice, interfaceDescription)}:" +
                   $"{GetOutputPort(slaveDevice)}:{GetOutputSlaveDeviceAddress(slaveDevice)}:{GetOutputProtocol(slaveDevice)}";
        });
    }

    private static string GetInputInterfaceMask(InterfaceDescription interfaceDescription) {
        var inputInterfaceMask = 1u << interfaceDescription.InputNumber;
        // Only InputNumber 8 to 15 pass, which gives 0100 to 8000, and X4 keeps the text at four
        // digits.
        if (inputInterfaceMask < 0x0100 || inputInterfaceMask > 0x8000) {
            throw new ArgumentOutOfRangeException($"{Resources.MasterInputNumberMaskIsOutsideOfAllowedRange}: {inputInterfaceMask:X}");
        }

        return $"{inputInterfaceMask:X4}";
    }

    private static string GetInputSlaveDeviceAddress(int deviceNumber) {
        // Index 255 is the last one accepted and is written as FF, with no leading zero padding.
        if (deviceNumber > 255) {
            throw new ArgumentOutOfRangeException(nameof(deviceNumber));
        }

        return $"{deviceNumber:X}";
    }

    private static string GetOutputInterfaceMask(RemoteSlaveDeviceModel device, InterfaceDescription interfaceDescription) {
        if (device.Protocol != ModbusProtocol.Ascii && device.Protocol != ModbusProtocol.Rtu && device.Protocol != ModbusProtocol.TcpIp) {
            throw new NotSupportedException($"{device.Name} - {device.Protocol}");
        }

        return device.InterfaceType switch {
            InterfaceType.RS485 => GetInterfaceMaskForRs485(interfaceDescription),
            InterfaceType.Ethernet => GetInterfaceMaskForEthernet(device.IpAddress),
            _ => throw new NotSupportedException($"{device.Name} - {device.InterfaceType}"),
        };
    }

    private static string GetInterfaceMaskForRs485(InterfaceDescription interfaceDescription) {
        // Unpadded hex of a single bit, so OutputNumber 2 gives 4.
        var outputInterfaceMask = 1u << interfaceDescription.OutputNumber;
        return $"{outputInterfaceMask:X}";
    }

    private static string GetInterfaceMaskForEthernet(System.Net.IPAddress ipAddress) {
        var ipAddressBytes = ipAddress.GetAddressBytes();
        return $"{ipAddressBytes[0]:X2}{ipAddressBytes[1]:X2}{ipAddressBytes[2]:X2}{ipAddressBytes[3]:X2}";
    }

    private static string GetOutputPort(RemoteSlaveDeviceModel device) {
        if (device.Protocol != ModbusProtocol.Ascii && device.Protocol != ModbusProtocol.Rtu && device.Protocol != ModbusProtocol.TcpIp) {
            throw new NotSupportedException($"{device.Name} - {device.Protocol}");
        }

        // RS485 devices always report port 0, and Ethernet port 502 becomes 1F6.
        return device.InterfaceType switch {
            InterfaceType.RS485 => "0",
            InterfaceType.Ethernet => $"{device.Port:X}",
            _ => throw new NotSupportedException($"{device.Name} - {device.InterfaceType}"),
        };
    }

    private static string GetOutputSlaveDeviceAddress(RemoteSlaveDeviceModel device) {
        // Addresses above 255 throw, and 17 is written as 11.
        if (device.Address > 255) {
            throw new ArgumentOutOfRangeException($"{device.Name} - {nameof(device.Address)} {device.Address}");
        }

        return $"{device.Address:X}";
    }

    private static string GetOutputProtocol(RemoteSlaveDeviceModel device) {
        if (device.Protocol != ModbusProtocol.Ascii && device.Protocol != ModbusProtocol.Rtu && device.Protocol != ModbusProtocol.TcpIp) {
            throw new NotSupportedException($"{device.Name} - {device.Protocol}");
        }

        // Each supported protocol maps to a single letter, which is the last field of the route.
        return device.Protocol switch {
            ModbusProtocol.Ascii => "A",
            ModbusProtocol.Rtu => "R",
            ModbusProtocol.TcpIp => "P",
            _ => throw new NotSupportedException($"{device.Name} - {device.Protocol}"),
        };
    }

}

/*
 * Picks the transport for a device from its connection type: serial Modbus, or Modbus over
 * Ethernet using the device's current TCP communication.
 */
using Jalmenex.OnlineDebugOpenHost;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.OnlineDebugging;
using System;


namespace ProgramRelayFBD.InfrastructureLayer.Details.OnlineDebugging;

internal class DebuggingTransportFactory : IDebuggingTransportFactory
{
    #region IDebuggingTransportFactory members

    public IDebuggingTransport CreateByDevice(Device device)
    {
        // Ethernet always uses slave address 1. Any other connection type throws.
        return device.ConnectionType switch
        {
            ConnectionType.SerialPort => new ModbusSerialPort(device),
            ConnectionType.Ethernet => new ModbusEthernet(1, device.TcpManager.CurrentCommunication),
            _ => throw new InvalidOperationException()
        };
    }

    #endregion
}

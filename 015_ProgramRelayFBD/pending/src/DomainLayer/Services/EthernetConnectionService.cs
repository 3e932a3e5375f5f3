using System;
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.DeviceDiscovery;

namespace ProgramRelayFBD.DomainLayer.Services;

/// <summary>
/// Связь по Ethernet: Modbus TCP, у прибора всегда адрес 1.
/// </summary>
[Serializable]
public sealed class EthernetConnectionService : ModbusDeviceConnectionService
{
    internal override IEnumerable<IDiscoveringDeviceService> CreateDiscoveringServices(Device device)
    {
        yield return new DiscoverModbusTcpDeviceService(device.TcpManager);
    }

    protected override byte GetUnitAddress(Device device)
    {
        return Device.EthernetUnitAddress;
    }

    public override string GetConnectionName(Device device)
    {
        return device.IpAddress;
    }

    public override void Disconnect(Device device)
    {
        device.TcpManager.Disconnect();
    }
}

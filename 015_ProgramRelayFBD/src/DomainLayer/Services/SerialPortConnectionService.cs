using System;
using System.Collections.Generic;
using Modbus.Device;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.DeviceDiscovery;

namespace ProgramRelayFBD.DomainLayer.Services;

/// <summary>
/// Связь по последовательному порту: прибор ищется сначала по Modbus RTU, затем по его
/// собственному протоколу, через порт, который открывается перед поиском (ошибка открытия
/// выбрасывается).
/// </summary>
[Serializable]
public sealed class SerialPortConnectionService : ModbusDeviceConnectionService
{
    internal override IEnumerable<IDiscoveringDeviceService> CreateDiscoveringServices(Device device)
    {
        device.OpenPort();
        yield return new DiscoverModbusSerialPortDeviceService(ModbusSerialMaster.CreateRtu(device.SerialPort));
        yield return new DiscoverJalmenexDeviceService();
    }

    protected override byte GetUnitAddress(Device device)
    {
        return (byte)device.AddressDevice;
    }

    public override string GetConnectionName(Device device)
    {
        return device.PortName;
    }

    public override void Disconnect(Device device)
    {
        device.TryClosePort();
    }
}

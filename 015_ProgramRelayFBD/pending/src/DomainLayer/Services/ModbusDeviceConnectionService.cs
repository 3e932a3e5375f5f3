using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MxProtocolCommon.DataConverters;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.Services;

/// <summary>
/// Обмен с прибором по Modbus через соединение и мастер, которые создает сам прибор; виды связи
/// отличаются тем, как прибор находится, как называется связь и как она закрывается.
/// </summary>
[Serializable]
public abstract class ModbusDeviceConnectionService : BaseConnectionService
{
    /// <summary>
    /// Служба, которой прибор был найден в последний раз; по ней же определяется, как
    /// переключаться между модулями прибора.
    /// </summary>
    [NonSerialized]
    private IDiscoveringDeviceService _identifiedBy;

    internal abstract IEnumerable<IDiscoveringDeviceService> CreateDiscoveringServices(Device device);

    protected abstract byte GetUnitAddress(Device device);

    public override bool IdentificationDevice(Device device)
    {
        foreach (var service in CreateDiscoveringServices(device))
        {
            if (service.DiscoverDevice(device))
            {
                _identifiedBy = service;
                return true;
            }
        }

        return false;
    }

    public override async Task<bool> IdentificationDeviceAsync(Device device, CancellationToken cancellationToken)
    {
        foreach (var service in CreateDiscoveringServices(device))
        {
            if (await service.DiscoverDeviceAsync(device, cancellationToken))
            {
                _identifiedBy = service;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Прибор, который еще не искали, переключается так, как его нашла бы первая служба.
    /// </summary>
    public override BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Device device, DeviceDescription deviceDescription)
    {
        return (_identifiedBy ?? CreateDiscoveringServices(device).First()).DetectSwitchingDeviceService(device, deviceDescription);
    }

    /// <summary>
    /// Файл передается с текущего положения потока до его конца.
    /// </summary>
    public override async Task WriteFileByModbus(Device device, Stream stream, ushort fileAddress, Action<int> progressReporter, string password,
        CancellationToken token, int timeout = -1)
    {
        using var memory = new MemoryStream();
        await stream.CopyToAsync(memory);
        var master = device.InitilializeModbusMaster(timeout);
        await device.CreateModbusConnection().WriteFile(memory.ToArray(), master, fileAddress, password, token, progressReporter);
    }

    public override Task<bool> IsPasswordMatch(string password, Device device, CancellationToken cancellationToken)
    {
        return IsPasswordMatch(password, device.CreateModbusConnection(), device.InitilializeModbusMaster(), cancellationToken);
    }

    public override Task<RealDateTime> ReadDateTimeAsync(Device device, TimeContainer container, CancellationToken cancellationToken)
    {
        return CreateTimeContainer(device.CreateModbusConnection(), container)
            .ReadDateTimeAsync(device.InitilializeModbusMaster(), cancellationToken);
    }

    public override Task WriteDateTimeAsync(RealDateTime dateTime, Device device, TimeContainer container, CancellationToken cancellationToken)
    {
        return CreateTimeContainer(device.CreateModbusConnection(), container)
            .WriteDateTimeAsync(dateTime, device.InitilializeModbusMaster(), cancellationToken);
    }

    public override Task<TValue> ReadParameter<TValue>(Device device, ushort register, ushort dataLength,
        IModbusValueConverter<TValue> converter, CancellationToken token = default)
    {
        return device.CreateModbusConnection().ReadParameter(device.InitilializeModbusMaster(), register, dataLength, converter, token);
    }

    public override Task WriteParameter<TValue>(TValue data, ushort register, IModbusValueConverter<TValue> converter,
        Device device, CancellationToken token = default)
    {
        return device.CreateModbusConnection().WriteParameter(data, device.InitilializeModbusMaster(), register, converter, token);
    }

    public override Task WriteParameter(byte[] data, ushort register, Device device, CancellationToken token = default)
    {
        return device.CreateModbusConnection().WriteParameter(data, device.InitilializeModbusMaster(), register, token);
    }

    public override PrmTunnelRequest CreatePrmTunnelRequest(IEnumerable<byte> data, ushort packageNumber, Device device)
    {
        return new PrmTunnelRequest(data, packageNumber, GetUnitAddress(device));
    }
}

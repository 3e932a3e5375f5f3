/*
 * Base for Modbus connections to a device, with Ethernet and serial-port implementations.
 * Subclasses supply identification, file and parameter transfer, date and time access, password
 * checks and disconnection. Two shared helpers are provided: a password probe that sorts read
 * failures into a mismatch or an offline device, and a time service built from a container's
 * register layout.
 */
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Modbus;
using Modbus.Device;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.MxProtocolCommon;
using Jalmenex.MxProtocolCommon.Connections;
using Jalmenex.MxProtocolCommon.DataConverters;
using Jalmenex.MxProtocolCommon.Services;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.Services;

[Serializable]
[XmlInclude(typeof(EthernetConnectionService))]
[XmlInclude(typeof(SerialPortConnectionService))]
public abstract class BaseConnectionService
{
    public abstract Task<bool> IdentificationDeviceAsync(Device device, CancellationToken cancellationToken);
    public abstract bool IdentificationDevice(Device device);
    public abstract BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Device device, DeviceDescription deviceDescription);
    public abstract Task WriteFileByModbus(Device device, Stream stream, ushort fileAddress, Action<int> progressReporter, string password,
        CancellationToken token, int timeout = -1);

    public abstract string GetConnectionName(Device device);
    public abstract Task<bool> IsPasswordMatch(string password, Device device, CancellationToken cancellationToken);
    public abstract Task<RealDateTime> ReadDateTimeAsync(Device device, TimeContainer container, CancellationToken cancellationToken);
    public abstract Task WriteDateTimeAsync(RealDateTime dateTime, Device device, TimeContainer container, CancellationToken cancellationToken);

    public abstract Task<TValue> ReadParameter<TValue>(Device device, ushort register, ushort dataLength,
        IModbusValueConverter<TValue> converter, CancellationToken token = default);

    public abstract Task WriteParameter<TValue>(TValue data, ushort register, IModbusValueConverter<TValue> converter,
        Device device, CancellationToken token = default);

    public abstract Task WriteParameter(byte[] data, ushort register, Device device, CancellationToken token = default);
    public abstract PrmTunnelRequest CreatePrmTunnelRequest(IEnumerable<byte> data, ushort packageNumber, Device device);
    public abstract void Disconnect(Device device);

    /// <summary>
    /// Checks the password by reading file 1 with it. A completed read means the password matched.
    /// </summary>
    protected static async Task<bool> IsPasswordMatch(string password, IModbusConnection connection,
        IModbusMaster master, CancellationToken token = default)
    {
        try
        {
            await connection.ReadFile(master, 1, password, token).WithAggregatedExceptions();
            return true;
        }
        catch (AggregateException ex)
        {
            // Nested aggregates are flattened and reduced to the innermost exception before
            // sorting.
            var exception = ex.Flatten().GetBaseException();

            switch (exception)
            {
                // A cryptographic failure is taken as a wrong password.
                case CryptographicException _:
                    return false;
                case IOException _:
                case InvalidOperationException _:
                case TimeoutException _:
                case SlaveException _:
                    // Transport, timeout and slave errors become DeviceOfflineException, which
                    // keeps the original as its inner exception.
                    throw new DeviceOfflineException(Resources.DeviceOfflineReconnectAndRepeatOperation, exception);
                default:
                    // Any other failure is rethrown as the original AggregateException. Exceptions
                    // that are not aggregates are not caught here at all.
                    throw;
            }
        }
    }

    /// <summary>
    /// Each register and value size is passed positionally from the container, so the argument
    /// order must match TimeServiceContainer30's constructor.
    /// </summary>
    protected static IMxTimeService CreateTimeContainer(IModbusConnection connection, TimeContainer container)
    {
        return new TimeServiceContainer30(connection,
            container.TimeReadModbusRegister,
            container.TimeWriteReadModbusRegister,
            container.TimeZoneModbusRegister,
            container.TriggerModbusRegister,
            container.TimeWriteValueSize,
            container.TimeReadValueSize,
            container.TimeZoneValueSize);
    }
}

/*
 * Wraps another Modbus connection so that every read and write first makes sure the TCP link to
 * the device is up. Each of the six methods follows the same pattern. It awaits the TCP manager's
 * connection attempt with the caller's cancellation token. If that attempt reports failure, it
 * throws. Otherwise it forwards all of its arguments unchanged to the inner connection and returns
 * that connection's result.
 */
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Properties;
using System;
using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;
using Jalmenex.MxProtocolCommon.Connections;
using Jalmenex.MxProtocolCommon.DataConverters;

namespace ProgramRelayFBD
{
    internal sealed class EthernetModbusConnection : IModbusConnection
    {
        /// <summary>
        /// Does the actual Modbus exchange; this class adds only the connectivity check in front of
        /// it.
        /// </summary>
        private readonly IModbusConnection _modbusConnection;

        private readonly TcpCommunicationManager _tcpCommunicationManager;

        /// <summary>
        /// Both dependencies are required and checked once here, so the methods below can use them
        /// without null checks.
        /// </summary>
        public EthernetModbusConnection(IModbusConnection modbusConnection, TcpCommunicationManager tcpCommunicationManager)
        {
            _modbusConnection = modbusConnection ?? throw new ArgumentNullException(nameof(modbusConnection));
            _tcpCommunicationManager =
                tcpCommunicationManager ?? throw new ArgumentNullException(nameof(tcpCommunicationManager));
        }

        public async Task WriteParameter(byte[] data, IModbusMaster master, ushort register, CancellationToken token = default)
        {
            // The caller's token also goes to the connection attempt, so cancelling can stop a
            // reconnect before any Modbus traffic starts.
            if (!await _tcpCommunicationManager.TryConnect(token))
            {
                // When the link cannot be made, nothing is sent to the device, and the caller gets
                // a localized message asking to reconnect and repeat the operation.
                throw new InvalidOperationException(Resources.DeviceOfflineReconnectAndRepeatOperation);
            }

            await _modbusConnection.WriteParameter(data, master, register, token);
        }

        /// <summary>
        /// The converter is passed straight through, so any value conversion happens in the inner
        /// connection.
        /// </summary>
        public async Task WriteParameter<T>(T data, IModbusMaster master, ushort register,
            IModbusValueConverter<T> converter, CancellationToken token = default)
        {
            if (!await _tcpCommunicationManager.TryConnect(token))
            {
                throw new InvalidOperationException(Resources.DeviceOfflineReconnectAndRepeatOperation);
            }

            await _modbusConnection.WriteParameter(data, master, register, converter, token);
        }

        public async Task<byte[]> ReadParameter(IModbusMaster master, ushort register, ushort dataLength,
            CancellationToken token = default)
        {
            if (!await _tcpCommunicationManager.TryConnect(token))
            {
                throw new InvalidOperationException(Resources.DeviceOfflineReconnectAndRepeatOperation);
            }

            return await _modbusConnection.ReadParameter(master, register, dataLength, token);
        }

        public async Task<T> ReadParameter<T>(IModbusMaster master, ushort register, ushort dataLength,
            IModbusValueConverter<T> converter, CancellationToken token = default)
        {
            if (!await _tcpCommunicationManager.TryConnect(token))
            {
                throw new InvalidOperationException(Resources.DeviceOfflineReconnectAndRepeatOperation);
            }

            return await _modbusConnection.ReadParameter(master, register, dataLength, converter, token);
        }

        public async Task WriteFile(byte[] file, IModbusMaster master, ushort register, string password = null,
            CancellationToken token = default, Action<int> progressReporter = null)
        {
            // The link is checked only once, before the file transfer begins; the password and
            // progress callback go to the inner connection unchanged.
            if (!await _tcpCommunicationManager.TryConnect(token))
            {
                throw new InvalidOperationException(Resources.DeviceOfflineReconnectAndRepeatOperation);
            }

            await _modbusConnection.WriteFile(file, master, register, password, token, progressReporter);
        }

        public async Task<byte[]> ReadFile(IModbusMaster master, ushort register, string password = null,
            CancellationToken token = default)
        {
            if (!await _tcpCommunicationManager.TryConnect(token))
            {
                throw new InvalidOperationException(Resources.DeviceOfflineReconnectAndRepeatOperation);
            }

            return await _modbusConnection.ReadFile(master, register, password, token);
        }
    }
}

/*
 * Sends online-debug payloads to a relay over Modbus RTU on the device's serial port and returns
 * the relay's reply payload. The constructor binds an RTU master to the device's serial port.
 * OpenConnection opens the port through the device and turns off library retries, and
 * CloseConnection closes the port. SendData wraps each payload in an OnlineDebugRequest addressed
 * to the device and runs the exchange on a pool thread. Dispose releases the master only the first
 * time it is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;
using Jalmenex.OnlineDebugOpenHost;

namespace ProgramRelayFBD.InfrastructureLayer.OnlineDebugging
{
    /// <summary>
    /// Класс, умеющий выполнять Online-команды по Modbus RTU.
    /// </summary>
    public sealed class ModbusSerialPort : IDebuggingTransport, IDisposable
    {
        private const int AttemptCount = 1;

        /// <summary>
        /// Код функции, в которой доступен обмен Online-командами.
        /// </summary>
        public const int FunctionCode = 0x41;

        /// <summary>
        /// Supplies the serial port, the slave address and the port open and close operations; the
        /// master created in the constructor works on this same port.
        /// </summary>
        private readonly Device _device;

        /// <summary>
        /// Modbus мастер, выполняющий чтение/запись данных в регистры реле по последовательному порту.
        /// </summary>
        private readonly ModbusSerialMaster _modbusSerialMaster;

        private bool _disposed;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ModbusSerialPort"/>.
        /// </summary>
        /// <param name="device">Аппаратура реле.</param>
        public ModbusSerialPort(Device device)
        {
            _device = device;
            _modbusSerialMaster = ModbusSerialMaster.CreateRtu(_device.SerialPort);
        }

        /// <inheritdoc />
        public void OpenConnection()
        {
            _device.TryOpenPort();
            // Set on every open, so each SendData call is a single exchange on the wire, with no
            // repeats inside the library.
            _modbusSerialMaster.Transport.Retries = 0;
        }

        /// <inheritdoc />
        public void CloseConnection()
        {
            _device.TryClosePort();
        }

        /// <inheritdoc />
        public Task<byte[]> SendData(IEnumerable<byte> data, CancellationToken token)
        {
            // The cast keeps only the low byte of the device address.
            var message = new OnlineDebugRequest(FunctionCode, (byte)_device.AddressDevice, data);

            // Passing the token means a task cancelled before it starts ends as cancelled without
            // touching the port.
            return Task.Run(() =>
            {
                OnlineDebugSerialResponse response;

                try
                {
                    response = _modbusSerialMaster.ExecuteCustomMessage<OnlineDebugSerialResponse>(message);
                }
                catch (InvalidOperationException ex)
                {
                    // A failure that arrives together with a requested cancellation is reported as
                    // a cancellation, not as an IOException.
                    token.ThrowIfCancellationRequested();

                    throw new IOException(ex.Message, ex);
                }

                // Cancellation is checked only after the exchange returns, so it does not
                // interrupt a read or write already under way.
                token.ThrowIfCancellationRequested();

                // Drops the first three bytes of the reply PDU and returns the rest. A 10-byte PDU
                // gives a 7-byte array, and a PDU of three bytes or fewer gives an empty array.
                return response.ProtocolDataUnit.Skip(3)
                    .Take(response.ProtocolDataUnit.Length - 3).ToArray();
            }, token);
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _modbusSerialMaster?.Dispose();

            _disposed = true;
        }
    }
}

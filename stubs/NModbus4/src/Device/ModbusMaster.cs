// Stands in for NModbus4's Modbus.Device.ModbusMaster (NModbus4 is not served by the registry):
// builds the requests, hands them to its transport and reads the registers out of the answers.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Modbus.IO;
using Modbus.Message;

namespace Modbus.Device
{
    /// <summary>
    /// Unlike NModbus4's master, this stub offers only function 3, function 16 and custom messages:
    /// it has no coil, discrete input, input register or single write methods.
    /// </summary>
    public abstract class ModbusMaster : IModbusMaster
    {
        private const byte ReadHoldingRegistersFunction = 0x03;
        private const byte WriteMultipleRegistersFunction = 0x10;

        private readonly ModbusTransport _transport;
        private bool _disposed;

        internal ModbusMaster(ModbusTransport transport)
        {
            _transport = transport;
        }

        public ModbusTransport Transport => _transport;

        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            if (numberOfPoints == 0 || numberOfPoints > 125)
            {
                throw new ArgumentException($"{nameof(numberOfPoints)} = {numberOfPoints}, allowed 1 to 125.", nameof(numberOfPoints));
            }

            byte[] frame = Send(new Request(slaveAddress, ReadHoldingRegistersFunction,
                BigEndian(startAddress).Concat(BigEndian(numberOfPoints)).ToArray()));
            if (frame[2] != numberOfPoints * 2)
            {
                throw new IOException($"Response holds {frame[2]} bytes, {numberOfPoints * 2} were asked for.");
            }

            return Enumerable.Range(0, numberOfPoints)
                .Select(i => (ushort)((frame[3 + i * 2] << 8) | frame[4 + i * 2]))
                .ToArray();
        }

        public Task<ushort[]> ReadHoldingRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return Task.Run(() => ReadHoldingRegisters(slaveAddress, startAddress, numberOfPoints));
        }

        public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            if (data.Length == 0 || data.Length > 123)
            {
                throw new ArgumentException($"{nameof(data)}.Length = {data.Length}, allowed 1 to 123.", nameof(data));
            }

            byte[] pdu = BigEndian(startAddress)
                .Concat(BigEndian((ushort)data.Length))
                .Concat(new[] { (byte)(data.Length * 2) })
                .Concat(data.SelectMany(BigEndian))
                .ToArray();
            byte[] frame = Send(new Request(slaveAddress, WriteMultipleRegistersFunction, pdu));
            // The slave echoes the start address and the register count.
            if (!frame.Skip(2).Take(4).SequenceEqual(pdu.Take(4)))
            {
                throw new IOException("Response does not echo the written registers.");
            }
        }

        public Task WriteMultipleRegistersAsync(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            return Task.Run(() => WriteMultipleRegisters(slaveAddress, startAddress, data));
        }

        public TResponse ExecuteCustomMessage<TResponse>(IModbusMessage request) where TResponse : IModbusMessage, new()
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            byte[] frame = Send(request);
            var response = new TResponse();
            response.Initialize(frame);
            return response;
        }

        /// <summary>
        /// This only marks the master disposed so that later sends throw; NModbus4 disposes its
        /// transport here instead, while this stub leaves the transport untouched.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
        }

        private byte[] Send(IModbusMessage request)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            return _transport.UnicastMessage(request);
        }

        private static byte[] BigEndian(ushort value) => new[] { (byte)(value >> 8), (byte)value };

        /// <summary>
        /// A standard request: the function code followed by its data.
        /// </summary>
        private sealed class Request : IModbusMessage
        {
            private readonly byte[] _data;

            public Request(byte slaveAddress, byte functionCode, byte[] data)
            {
                SlaveAddress = slaveAddress;
                FunctionCode = functionCode;
                _data = data;
            }

            public byte FunctionCode { get; set; }

            public byte SlaveAddress { get; set; }

            public byte[] MessageFrame => new[] { SlaveAddress }.Concat(ProtocolDataUnit).ToArray();

            public byte[] ProtocolDataUnit => new[] { FunctionCode }.Concat(_data).ToArray();

            public ushort TransactionId { get; set; }

            public void Initialize(byte[] frame)
            {
                throw new NotSupportedException();
            }
        }
    }
}

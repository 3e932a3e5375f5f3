// Stands in for NModbus4's Modbus.Device.IModbusMaster (NModbus4 is not served by the registry).
using System;
using System.Threading.Tasks;
using Modbus.IO;
using Modbus.Message;

namespace Modbus.Device
{
    public interface IModbusMaster : IDisposable
    {
        ModbusTransport Transport { get; }

        /// <summary>
        /// Function 3: reads numberOfPoints holding registers, 125 at most.
        /// </summary>
        ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints);

        Task<ushort[]> ReadHoldingRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints);

        /// <summary>
        /// Function 16: writes 123 registers at most.
        /// </summary>
        void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data);

        Task WriteMultipleRegistersAsync(byte slaveAddress, ushort startAddress, ushort[] data);

        /// <summary>
        /// Sends a request of the caller's own and parses the answer into a new TResponse.
        /// </summary>
        TResponse ExecuteCustomMessage<TResponse>(IModbusMessage request) where TResponse : IModbusMessage, new();
    }
}

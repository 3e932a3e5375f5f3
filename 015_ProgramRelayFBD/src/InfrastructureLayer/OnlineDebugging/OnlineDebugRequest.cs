using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Modbus.Message;

namespace ProgramRelayFBD.InfrastructureLayer.OnlineDebugging
{
    /// <summary>
    /// Представляет запрос Online-команды.
    /// </summary>
    public sealed class OnlineDebugRequest : IModbusMessage
    {
        private readonly List<byte> _data;

        private readonly byte _slaveAddress;

        private readonly byte _functionCode;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="OnlineDebugRequest"/>.
        /// </summary>
        /// <param name="functionCode">Код функции.</param>
        /// <param name="slaveAddress">Адрес устройства.</param>
        /// <param name="data">Payload.</param>
        public OnlineDebugRequest(byte functionCode, byte slaveAddress, IEnumerable<byte> data)
        {
            _functionCode = functionCode;
            _slaveAddress = slaveAddress;
            // The data is copied at construction, so later changes to the source do not affect the
            // request.
            _data = data.ToList();
        }

        /// <inheritdoc />
        public byte FunctionCode
        {
            get => _functionCode;
            // The address and function code are fixed by the constructor. Any attempt to set them
            // throws.
            set => throw new InvalidOperationException();
        }

        /// <inheritdoc />
        public byte SlaveAddress
        {
            get => _slaveAddress;
            set => throw new InvalidOperationException();
        }

        /// <inheritdoc />
        public byte[] MessageFrame
        {
            get
            {
                var pdu = ProtocolDataUnit;

                // The frame is the slave address followed by the PDU. It contains no CRC.
                using (var stream = new MemoryStream(1 + pdu.Length))
                {
                    stream.WriteByte(_slaveAddress);
                    stream.Write(pdu, 0, pdu.Length);

                    return stream.ToArray();
                }
            }
        }

        /// <inheritdoc />
        public byte[] ProtocolDataUnit => Format().ToArray();

        /// <inheritdoc />
        public void Initialize(byte[] frame)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Получение значения Transaction Id. Применимо только для Modbus TCP.
        /// </summary>
        public ushort TransactionId { get; set; }

        private IEnumerable<byte> Format()
        {
            // Код функции, затем длина данных (старший байт первым) и сами данные.
            yield return _functionCode;

            // The length is a big-endian ushort. Example: 300 data bytes give 0x01 0x2C. More than
            // 65535 bytes wrap the length.
            foreach (var v in Enumerable.Reverse(BitConverter.GetBytes((ushort)_data.Count)).Concat(_data))
            {
                yield return v;
            }
        }
    }
}

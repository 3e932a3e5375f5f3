using Modbus.Message;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    /// <summary>
    /// стандартный MODBUS-запрос, который отправляется на устройство в рамках туннелирования PRM
    /// </summary>
    public sealed class PrmTunnelRequest : IModbusMessage
    {
        /// <summary>
        /// Создает экземпляр запроса.
        /// </summary>
        /// <param name="data">данные запроса</param>
        /// <param name="packageNumber">номер пакета</param>
        /// <param name="slaveAddress">адрес устройства</param>
        /// <remarks>
        /// Формат запроса:
        /// Байты 0, …, N – данные запроса
        /// где N – число байт данных запроса.
        /// <br/>
        /// Запрос не содержит идентификатор устройства, поэтому тот подставляется из параметра slaveAddress.
        /// </remarks>
        public PrmTunnelRequest(IEnumerable<byte> data, ushort packageNumber, byte slaveAddress)
        {
            SlaveAddress = slaveAddress;

            // The data is materialized once, so the enumerable is read a single time and the count
            // matches the bytes copied.
            var prmData = data.ToList();
            // The length byte covers the 2-byte package number plus the data. For example, 10 data
            // bytes give 12, so at most 248 data bytes fit.
            var length = prmData.Count + 2;
            // Oversized data throws before any PDU or frame is built.
            if (length > MaxPacketDataLength)
            {
                throw new ArgumentException($"{nameof(length)} = {length} > {MaxPacketDataLength}");
            }

            // The PDU is laid out as function code, MEI type, length, package number and then the
            // data.
            var protocolDataUnit = new List<byte>(256) {FunctionCode, PrmMeiType, (byte)length };
            // On a little-endian machine, reversing sends the high byte first. For example, 0x0102
            // goes out as 01 02.
            protocolDataUnit.AddRange(Enumerable.Reverse(BitConverter.GetBytes(packageNumber)));
            protocolDataUnit.AddRange(prmData);

            ProtocolDataUnit = protocolDataUnit.ToArray();
            // The frame is the address followed by the PDU, with no CRC. For example, 3 data bytes
            // give an 8-byte PDU and a 9-byte frame.
            MessageFrame = CreateMessageFrame(slaveAddress, ProtocolDataUnit);
        }

        private const byte MaxPacketDataLength = 250;
        private const byte PrmMeiType = 1; // Тунелированный запрос для PRM

        /// <inheritdoc />
        public byte FunctionCode
        {
            get { return 0x2B; }
            // The function code is fixed at 0x2B, and assigning it throws.
            set { throw new InvalidOperationException(); }
        }

        /// <inheritdoc />
        public byte SlaveAddress { get; set; }

        /// <inheritdoc />
        public byte[] MessageFrame { get; }

        /// <inheritdoc />
        public byte[] ProtocolDataUnit { get; }

        /// <inheritdoc />
        public ushort TransactionId { get; set; }

        /// <inheritdoc />
        public void Initialize(byte[] frame)
        {
            // A request is only built from data; parsing a frame into it is not supported.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Создать полную последовательность байт фрейма запроса, включая PDU
        /// </summary>
        /// <param name="slaveAddress">адрес устройства</param>
        /// <param name="protocolDataUnit">данные</param>
        /// <returns>полная последовательность байт фрейма запроса</returns>
        /// <remarks>
        /// Функция используется, чтобы предоставить IModbusMessage доступ к кадру запроса.
        /// </remarks>
        private static byte[] CreateMessageFrame(byte slaveAddress, byte[] protocolDataUnit)
        {
            using (var ms = new MemoryStream(1 + protocolDataUnit.Length))
            {
                ms.WriteByte(slaveAddress);
                ms.Write(protocolDataUnit, 0, protocolDataUnit.Length);
                return ms.ToArray();
            }
        }
    }
}

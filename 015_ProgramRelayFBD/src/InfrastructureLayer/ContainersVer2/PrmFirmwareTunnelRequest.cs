/*
 * Builds an outgoing Modbus request that carries one numbered firmware packet through function
 * code 0x2B. The constructor assembles the PDU once, and MessageFrame prefixes it with the slave
 * address each time it is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Modbus;
using Modbus.Message;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    public sealed class PrmFirmwareTunnelRequest : IModbusMessage
    {
        public PrmFirmwareTunnelRequest(IEnumerable<byte> data, UInt16 packageNumber, byte slaveAddress)
        {
            SlaveAddress = slaveAddress;
            var length = data.Count() + 2;
            // The length byte counts the packet number plus the data, so at most 248 data bytes
            // fit: 248 gives 250, while 249 gives 251 and throws.
            if (length > _maxPacketDataLength)
            {
                throw new ArgumentException($"{nameof(length)} = {length} > {_maxPacketDataLength}");
            }

            var pdu = new List<byte>(256);
            pdu.Add(FunctionCode);
            pdu.Add(_prmMeiType);
            pdu.Add((byte)length);
            // GetBytes gives host byte order; reversing it puts the high byte first on
            // little-endian hosts.
            pdu.AddRange(Enumerable.Reverse(BitConverter.GetBytes(packageNumber)));
            pdu.AddRange(data);
            _pdu = pdu;
        }

        public byte FunctionCode { get => 0x2b; set => throw new InvalidOperationException(); }

        public byte SlaveAddress { get; set; }

        public byte[] MessageFrame
        {
            get
            {
                var pdu = ProtocolDataUnit;
                using (var stream = new MemoryStream(1 + pdu.Length))
                {
                    stream.WriteByte(SlaveAddress);
                    stream.Write(pdu, 0, pdu.Length);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Each read returns a new array, so callers cannot change the stored PDU.
        /// </summary>
        public byte[] ProtocolDataUnit => _pdu.ToArray();

        public UInt16 TransactionId { get; set; }

        /// <summary>
        /// A request is only built, so parsing a frame into it is not supported.
        /// </summary>
        public void Initialize(byte[] frame)
        {
            throw new NotSupportedException();
        }

        private const byte _maxPacketDataLength = 250;
        private const byte _prmMeiType = 1;
        private readonly IEnumerable<byte> _pdu;
    }
}

/*
 * Parses the reply to a firmware tunnel packet. Initialize reads the slave address, function code,
 * MEI type, packet number and a four-byte return code from the raw frame, and keeps bytes 1 to 8
 * as the PDU. MessageFrame rebuilds a frame from the slave address and that PDU.
 */
using System;
using System.IO;
using System.Linq;
using Modbus;
using Modbus.Message;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    public sealed class PrmFirmwareTunnelResponse : IModbusMessage
    {
        public byte FunctionCode { get; set; }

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

        public byte[] ProtocolDataUnit { get; private set; }

        public UInt16 TransactionId { get; set; }

        public void Initialize(byte[] frame)
        {
            if (frame == null)
            {
                throw new ArgumentNullException(nameof(frame));
            }

            // Nine bytes are needed: address, function, MEI type, two packet-number bytes and four
            // return-code bytes; longer frames are accepted, but the extra bytes are dropped.
            if (frame.Length < 9)
            {
                throw new FormatException(Properties.Resources.OnlineDebug_FrameSizeTooSmall);
            }

            SlaveAddress = frame[0];
            FunctionCode = frame[1];
            // SlaveAddress and FunctionCode are already set when this check throws.
            if (frame[2] != _prmMeiType)
            {
                throw new SlaveException();
            }

            // Both the packet number and the return code are read in host byte order.
            var packetNumber = BitConverter.ToUInt16(frame.Skip(3).Take(2).ToArray(), 0);
            var responseData = frame.Skip(5).Take(4).ToArray();
            var returnCode = BitConverter.ToUInt32(responseData, 0);
            // Both halves reduce to a nonzero return code, so Decode gets the four return-code
            // bytes whatever the packet number is.
            if ((packetNumber == 0 && returnCode != 0) || (packetNumber != 0 && returnCode != 0))
            {
                TransportLevel.LoaderProtocol.Decode(responseData);
            }

            ProtocolDataUnit = frame.Skip(1).Take(8).ToArray();
        }

        private const byte _prmMeiType = 1;
    }

}

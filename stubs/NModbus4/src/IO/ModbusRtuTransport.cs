// Stands in for NModbus4's RTU transport (NModbus4 is not served by the registry): RTU frames, the
// slave address, the PDU and a CRC-16, over a serial port.
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using Modbus.Message;

namespace Modbus.IO
{
    internal sealed class ModbusRtuTransport : ModbusTransport
    {
        private readonly SerialPort _port;

        public ModbusRtuTransport(SerialPort port)
        {
            _port = port ?? throw new ArgumentNullException(nameof(port));
        }

        public override int ReadTimeout
        {
            get => _port.ReadTimeout;
            set => _port.ReadTimeout = value;
        }

        public override int WriteTimeout
        {
            get => _port.WriteTimeout;
            set => _port.WriteTimeout = value;
        }

        protected override void Write(IModbusMessage request)
        {
            byte[] frame = Crc16.Append(request.MessageFrame);
            // A late answer to an earlier attempt must not be taken for this one.
            _port.DiscardInBuffer();
            _port.Write(frame, 0, frame.Length);
        }

        protected override byte[] Read(IModbusMessage request)
        {
            byte[] header = ReadBytes(2);
            byte functionCode = header[1];
            byte[] frame;
            if ((functionCode & 0x80) != 0)
            {
                frame = header.Concat(ReadBytes(3)).ToArray();
            }
            else
            {
                switch (functionCode)
                {
                    case 0x01:
                    case 0x02:
                    case 0x03:
                    case 0x04:
                        byte[] byteCount = ReadBytes(1);
                        frame = header.Concat(byteCount).Concat(ReadBytes(byteCount[0] + 2)).ToArray();
                        break;
                    case 0x05:
                    case 0x06:
                    case 0x0F:
                    case 0x10:
                        frame = header.Concat(ReadBytes(6)).ToArray();
                        break;
                    default:
                        frame = ReadUntilChecksum(header);
                        break;
                }
            }

            if (!Crc16.Check(frame))
            {
                throw new IOException("Response CRC does not match.");
            }

            return frame;
        }

        /// <summary>
        /// The length of a response to a function of the caller's own is not known beforehand:
        /// the frame ends where the line falls quiet and the CRC checks out.
        /// </summary>
        private byte[] ReadUntilChecksum(byte[] header)
        {
            var frame = header.ToList();
            do
            {
                frame.Add(ReadBytes(1)[0]);
            }
            while (_port.BytesToRead != 0 || frame.Count < 4 || !Crc16.Check(frame.ToArray()));

            return frame.ToArray();
        }

        private byte[] ReadBytes(int count)
        {
            var buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                offset += _port.Read(buffer, offset, count - offset);
            }

            return buffer;
        }
    }

    internal static class Crc16
    {
        public static ushort Compute(byte[] data, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }

            return crc;
        }

        /// <summary>
        /// The CRC goes low byte first.
        /// </summary>
        public static byte[] Append(byte[] frame)
        {
            ushort crc = Compute(frame, frame.Length);
            return frame.Concat(new[] { (byte)crc, (byte)(crc >> 8) }).ToArray();
        }

        public static bool Check(byte[] frame)
        {
            int count = frame.Length - 2;
            ushort crc = Compute(frame, count);
            return frame[count] == (byte)crc && frame[count + 1] == (byte)(crc >> 8);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace TransportLevel
{
    /// <summary>
    /// Frames of the device loader that takes the firmware record by record.
    /// </summary>
    /// <remarks>
    /// A frame is the data followed by its CRC-16 (Modbus polynomial, low byte first) and ends with
    /// <see cref="EndByte"/>. Inside the frame an <see cref="EndByte"/> or <see cref="EscapeByte"/>
    /// is sent as <see cref="EscapeByte"/> followed by the byte XOR <see cref="EscapeMask"/>, so the
    /// end byte never occurs before the end.
    /// <br/>
    /// The loader answers with a frame whose data starts with a 4-byte status, low byte first: zero
    /// accepts the record, any other value refuses it and is followed by the loader device version
    /// and the loader version, 2 bytes each.
    /// </remarks>
    public static class LoaderProtocol
    {
        public const byte EndByte = 0x55;

        private const byte EscapeByte = 0x5A;

        private const byte EscapeMask = 0x20;

        private const int StatusSize = 4;

        public static IEnumerable<byte> Encode(IEnumerable<byte> data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            var content = data.ToList();
            var crc = Crc16(content);
            content.Add((byte)crc);
            content.Add((byte)(crc >> 8));

            foreach (var item in content)
            {
                if (item == EndByte || item == EscapeByte)
                {
                    yield return EscapeByte;
                    yield return (byte)(item ^ EscapeMask);
                }
                else
                {
                    yield return item;
                }
            }

            yield return EndByte;
        }

        /// <summary>
        /// Checks an answer of the loader and throws <see cref="LoaderProtocolException"/> when the
        /// record was refused. A whole frame is unpacked first; the loader of a module behind a
        /// tunnel hands over its status alone.
        /// </summary>
        public static void Decode(byte[] response)
        {
            if (response == null)
                throw new ArgumentNullException(nameof(response));

            var data = response.Length > 0 && response[response.Length - 1] == EndByte
                ? Unpack(response)
                : response;
            if (data.Length < StatusSize)
                throw new LoaderProtocolException(0, 0, 0);

            var status = BitConverter.ToUInt32(data, 0);
            if (status == 0)
                return;

            var loaderDeviceVersion = data.Length >= StatusSize + 2 ? BitConverter.ToUInt16(data, StatusSize) : (ushort)0;
            var loaderVersion = data.Length >= StatusSize + 4 ? BitConverter.ToUInt16(data, StatusSize + 2) : (ushort)0;
            throw new LoaderProtocolException(status, loaderDeviceVersion, loaderVersion);
        }

        /// <summary>
        /// Takes the data out of a whole frame: the escapes are undone and the CRC is checked.
        /// </summary>
        public static byte[] Unpack(byte[] frame)
        {
            var content = new List<byte>(frame.Length);
            for (var i = 0; i < frame.Length - 1; i++)
            {
                if (frame[i] == EscapeByte)
                {
                    // An escape byte right before the end byte leaves the frame incomplete.
                    if (++i == frame.Length - 1)
                        throw new LoaderProtocolException(0, 0, 0);
                    content.Add((byte)(frame[i] ^ EscapeMask));
                }
                else
                {
                    content.Add(frame[i]);
                }
            }

            if (content.Count < 2)
                throw new LoaderProtocolException(0, 0, 0);

            var data = content.Take(content.Count - 2).ToList();
            var crc = (ushort)(content[content.Count - 2] | content[content.Count - 1] << 8);
            if (crc != Crc16(data))
                throw new LoaderProtocolException(0, 0, 0);

            return data.ToArray();
        }

        /// <summary>
        /// CRC-16 (Modbus polynomial, initial 0xFFFF) of the bytes.
        /// </summary>
        public static ushort Crc16(IEnumerable<byte> data)
        {
            ushort crc = 0xFFFF;
            foreach (var item in data)
            {
                crc ^= item;
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }

            return crc;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TransportLevel;

namespace Jalmenex.MxProtocolCommon
{
    public static class LoaderPacketExtensions
    {
        /// <summary>
        /// Reads a firmware file, records of a 4-byte length (low byte first) and their bytes, from
        /// its start and yields each record framed for the loader. A file that ends inside a record
        /// fails with <see cref="EndOfStreamException"/>.
        /// </summary>
        public static IEnumerable<byte[]> ToLoaderPackets(this Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            return ReadPackets(stream);
        }

        private static IEnumerable<byte[]> ReadPackets(Stream stream)
        {
            stream.Position = 0;
            var reader = new BinaryReader(stream);
            while (stream.Position < stream.Length)
            {
                var length = reader.ReadUInt32();
                var record = reader.ReadBytes((int)length);
                if (record.Length != length)
                    throw new EndOfStreamException();

                yield return LoaderProtocol.Encode(record).ToArray();
            }
        }
    }
}

using System;

namespace Jalmenex.MxProtocolCommon.DataConverters
{
    /// <summary>
    /// A two's complement integer of 1 to 8 bytes, high byte first.
    /// </summary>
    public sealed class SignedConverter : IModbusValueConverter<long>
    {
        private readonly UnsignedConverter _unsignedConverter;
        private readonly int _size;

        public SignedConverter(int size)
        {
            _unsignedConverter = new UnsignedConverter(size);
            _size = size;
        }

        public long Convert(byte[] data)
        {
            var value = _unsignedConverter.Convert(data);
            // The sign bit is the top bit of the bytes actually read, e.g. 0xFF from one byte is -1.
            var bits = Math.Min(_size, data.Length) * 8;
            if (bits < 64 && bits > 0 && (value & 1UL << (bits - 1)) != 0)
                value |= ulong.MaxValue << bits;

            return unchecked((long)value);
        }

        public byte[] ConvertBack(long value)
        {
            return _unsignedConverter.ConvertBack(unchecked((ulong)value));
        }
    }
}

using System;

namespace Jalmenex.MxProtocolCommon.DataConverters
{
    /// <summary>
    /// An unsigned integer of 1 to 8 bytes, high byte first.
    /// </summary>
    public sealed class UnsignedConverter : IModbusValueConverter<ulong>
    {
        private readonly int _size;

        public UnsignedConverter(int size)
        {
            if (size < 1 || size > sizeof(ulong))
                throw new ArgumentOutOfRangeException(nameof(size));
            _size = size;
        }

        /// <summary>
        /// Only the last <c>size</c> bytes count, so a byte read from a whole register is its low
        /// byte.
        /// </summary>
        public ulong Convert(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            ulong value = 0;
            for (var i = Math.Max(0, data.Length - _size); i < data.Length; i++)
            {
                value = value << 8 | data[i];
            }

            return value;
        }

        public byte[] ConvertBack(ulong value)
        {
            var data = new byte[_size];
            for (var i = _size - 1; i >= 0; i--)
            {
                data[i] = (byte)value;
                value >>= 8;
            }

            return data;
        }
    }
}

/*
 * Converts a float to and from four bytes, high byte first, reversing BitConverter's order on
 * little-endian machines in both directions.
 */
using System;
using System.Linq;

namespace Jalmenex.MxProtocolCommon.DataConverters
{
    /// <summary>
    /// A single precision number in IEEE 754 form, high byte first.
    /// </summary>
    public sealed class FloatConverter : IModbusValueConverter<float>
    {
        private readonly int _size;

        public FloatConverter(int size)
        {
            // Only 4 is accepted.
            if (size != sizeof(float))
                throw new ArgumentOutOfRangeException(nameof(size));
            _size = size;
        }

        public float Convert(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            if (data.Length < _size)
                throw new ArgumentException($"{nameof(data)}.Length = {data.Length} < {_size}", nameof(data));

            // Only the last four bytes count, so six bytes read from three registers lose their
            // first two.
            var bytes = data.Skip(data.Length - _size).ToArray();
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);

            // For example, the bytes 3F 80 00 00 give 1.0f.
            return BitConverter.ToSingle(bytes, 0);
        }

        public byte[] ConvertBack(float value)
        {
            var bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);

            return bytes;
        }
    }
}

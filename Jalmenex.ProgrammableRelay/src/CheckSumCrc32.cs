using System;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// CRC-32 as the relay's STM32 controller computes it: polynomial 0x04C11DB7, the data taken
    /// as 32-bit little-endian words, each word from its highest bit, no reflection and no final
    /// XOR. A last word shorter than four bytes is padded with zeros.
    /// </summary>
    public static class CheckSumCrc32
    {
        private const uint Polynomial = 0x04C11DB7;

        public static uint CheckSumStm32(byte[] data, int offset, int count, uint seed)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (offset < 0 || count < 0 || offset + count > data.Length) throw new ArgumentOutOfRangeException(nameof(count));

            uint crc = seed;
            int end = offset + count;
            for (int i = offset; i < end; i += 4)
            {
                uint word = 0;
                for (int b = 0; b < 4 && i + b < end; b++)
                {
                    word |= (uint)data[i + b] << (8 * b);
                }

                crc ^= word;
                for (int bit = 0; bit < 32; bit++)
                {
                    crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ Polynomial : crc << 1;
                }
            }

            return crc;
        }
    }
}

namespace ProgramRelayFBD
{
    /// <summary>
    /// Fletcher-32 checksum of the loader frames: the low 16 bits hold the running sum of the
    /// bytes, the high 16 bits the sum of those sums, both modulo 65535. A checksum is carried on
    /// from the value it is given.
    /// </summary>
    public static class Fletcher32
    {
        public static uint Checksum(uint checksum, byte[] data)
        {
            return Checksum(checksum, data, 0, data.Length);
        }

        public static uint Checksum(uint checksum, byte[] data, int offset, int count)
        {
            uint sum1 = checksum & 0xFFFF;
            uint sum2 = checksum >> 16;
            for (int i = offset; i < offset + count; i++)
            {
                sum1 = (sum1 + data[i]) % 0xFFFF;
                sum2 = (sum2 + sum1) % 0xFFFF;
            }

            return (sum2 << 16) | sum1;
        }

        public static uint Complement(uint checksum)
        {
            return ~checksum;
        }
    }
}

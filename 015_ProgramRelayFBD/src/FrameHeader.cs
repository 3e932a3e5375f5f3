/*
 * Lays out a 14-byte frame header. The low byte of the block count goes at offset 0 and the low
 * byte of the type at 1. The 32-bit address fills offsets 2–5 and the 64-bit chain value fills
 * 6–13, both in BitConverter's platform byte order.
 */
namespace ProgramRelayFBD
{
    using System;

    internal class FrameHeader
    {
        internal FrameHeader(int L, int T, int A, ulong H)
        {
            header[fieldLength] = (byte)(L & 255);
            header[fieldType] = (byte)(T & 255);

            byte[] address = BitConverter.GetBytes(A);
            Array.Copy(address, 0, header, fieldAddress, address.Length);

            address = BitConverter.GetBytes(H);
            Array.Copy(address, 0, header, fieldChainBlock, address.Length);
        }

        /// <summary>
        /// Returns the internal array itself, so writes to it change this header.
        /// </summary>
        internal byte[] GetBytes()
        {
            return header;
        }

        private byte[] header = new byte[14];
        
        private readonly int fieldLength = 0;
        private readonly int fieldType = 1;
        private readonly int fieldAddress = 2;
        private readonly int fieldChainBlock = 6;
    }
}
